/*
 * Extends the Xamarin.Forms ListView so a tap runs a bindable command with the tapped item. It
 * also keeps a locked set of the cells currently in use: a cell joins when its content is set up
 * and leaves when it is unhooked, so an action can reach every live cell.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public class TemplateListView : ListView
    {
        public static BindableProperty ItemClickCommandProperty =
            BindableProperty.Create(
                "ItemClickCommand",
                typeof(ICommand),
                typeof(TemplateListView),
                default(ICommand));

        public ICommand ItemClickCommand
        {
            get => (ICommand)GetValue(ItemClickCommandProperty);
            set => SetValue(ItemClickCommandProperty, value);
        }

        public TemplateListView()
        {
            ItemTapped += BaseListView_ItemTapped;
        }

        void BaseListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Selection is cleared only when the command runs; a null item, a missing command or a
            // false CanExecute leaves it set.
            if (e.Item != null && ItemClickCommand != null && ItemClickCommand.CanExecute(e.Item))
            {
                ItemClickCommand.Execute(e.Item);
                SelectedItem = null;
            }
        }

        HashSet<Cell> _allCells = new HashSet<Cell>();
        readonly object _allCellsLock = new object();

        /// <summary>
        /// Op runs while the lock is held, so it must not make the list set up or unhook cells,
        /// which would change the set mid-enumeration.
        /// </summary>
        public void ApplyActionToAllViews(Action<Cell> Op)
        {
            lock (_allCellsLock)
            {
                foreach (Cell m in _allCells)
                {
                    Op(m);
                }
            }
        }

        protected override void SetupContent(Cell content, int index)
        {
            base.SetupContent(content, index);
            lock (_allCellsLock)
            {
                _allCells.Add(content);
            }
        }

        protected override void UnhookContent(Cell content)
        {
            base.UnhookContent(content);
            lock (_allCellsLock)
            {
                _allCells.Remove(content);
            }
        }
    }
}
