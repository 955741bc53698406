// Stand-in for the control suite's editor settings (an editor's Properties): each setting is passed on to
// the Windows Forms control that owns it.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : ISupportInitialize
    {
        protected readonly Control Owner;

        public RepositoryItem(Control owner)
        {
            Owner = owner;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemMemoEdit : RepositoryItem
    {
        public RepositoryItemMemoEdit(TextBox owner) : base(owner) { }

        public bool ReadOnly
        {
            get { return ((TextBox)Owner).ReadOnly; }
            set { ((TextBox)Owner).ReadOnly = value; }
        }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public RepositoryItemCheckEdit(CheckBox owner) : base(owner) { }

        public string Caption
        {
            get { return Owner.Text; }
            set { Owner.Text = value; }
        }
    }
}
