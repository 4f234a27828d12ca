using Pelrevel.Headless;
using Xunit;

// Xamarin.Forms keeps its platform in static state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pelrevel.Tests
{
    /// <summary>Brings up the phone stand-in once for the test run, with its data in a fresh folder.</summary>
    public static class Phone
    {
        private static readonly object Gate = new object();

        public static void Start()
        {
            lock (Gate)
            {
                if (HeadlessPlatform.Ui != null)
                    return;
                var data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pelrevel-tests-" + System.Guid.NewGuid().ToString("N"));
                System.Environment.SetEnvironmentVariable("PELREVEL_DATA", data);
                HeadlessPlatform.Init();
                DeviceServices.Register();
            }
        }
    }
}
