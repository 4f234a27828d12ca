// Replacement for the SQLiteNetExtensions package, which no registry here serves, written on
// sqlite-net-pcl. Only what the app uses: [TextBlob] and the three *WithChildren extensions.
// A [TextBlob("XBlobbed")] property is no column of its own: it is kept as JSON text in the
// named string property, written before each insert and read back after each read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class TextBlobAttribute : IgnoreAttribute
    {
        public TextBlobAttribute(string textProperty)
        {
            TextProperty = textProperty;
        }

        public string TextProperty { get; }
    }
}

namespace SQLiteNetExtensions.Extensions
{
    public static class WriteOperations
    {
        public static void InsertWithChildren<T>(this SQLiteConnection connection, T element)
        {
            TextBlobs.Write(element);
            connection.Insert(element);
        }

        public static void InsertAllWithChildren<T>(this SQLiteConnection connection, IEnumerable<T> elements, bool recursive = false)
        {
            var list = elements.ToList();
            list.ForEach(element => TextBlobs.Write(element));
            connection.InsertAll(list);
        }
    }

    public static class ReadOperations
    {
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection connection) where T : new()
        {
            var list = connection.Table<T>().ToList();
            list.ForEach(element => TextBlobs.Read(element));
            return list;
        }
    }

    internal static class TextBlobs
    {
        private static IEnumerable<(PropertyInfo Value, PropertyInfo Text)> Pairs(Type type) =>
            from property in type.GetRuntimeProperties()
            let blob = property.GetCustomAttribute<TextBlobAttribute>(true)
            where blob != null
            select (property, type.GetRuntimeProperty(blob.TextProperty));

        public static void Write(object element)
        {
            foreach (var (value, text) in Pairs(element.GetType()))
            {
                var current = value.GetValue(element);
                text.SetValue(element, current == null ? null : JsonConvert.SerializeObject(current));
            }
        }

        public static void Read(object element)
        {
            foreach (var (value, text) in Pairs(element.GetType()))
            {
                var json = (string)text.GetValue(element);
                value.SetValue(element, json == null ? null : JsonConvert.DeserializeObject(json, value.PropertyType));
            }
        }
    }
}
