// Stand-in for DevExpress WinForms controls (a thin layer over Windows Forms): button panel
// items.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DevExpress.XtraEditors.ButtonPanel
{
    /// <summary>
    /// An item of a button panel: a button or a separator.
    /// </summary>
    public interface IBaseButton
    {
    }

    /// <summary>
    /// The items of a button panel. Any change raises Changed, so the panel rebuilds its buttons.
    /// </summary>
    public class BaseButtonCollection : Collection<IBaseButton>
    {
        public event EventHandler Changed;

        public void AddRange(IEnumerable<IBaseButton> buttons)
        {
            foreach (IBaseButton button in buttons)
                Items.Add(button);
            OnChanged();
        }

        protected override void InsertItem(int index, IBaseButton item)
        {
            base.InsertItem(index, item);
            OnChanged();
        }

        protected override void SetItem(int index, IBaseButton item)
        {
            base.SetItem(index, item);
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnChanged();
        }

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
