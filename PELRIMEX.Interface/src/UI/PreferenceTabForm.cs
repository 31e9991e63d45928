/*
 * A base tab for the preferences form. FillTabInfo does nothing and GetTabName returns an empty
 * name unless overridden, and BeforeDefaultTabs is a plain stored flag.
 */
using System.Windows.Controls;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using System;

namespace PELRIMEX.Interface.UI
{
    public class PreferenceTabForm : UserControl
    {
        public PreferenceTabForm() : base() {}

        private bool _bBeforeDefaultTabs = false;
        public bool BeforeDefaultTabs { get { return _bBeforeDefaultTabs; } set { _bBeforeDefaultTabs = value; } }

        public virtual void FillTabInfo() { }

        public virtual string GetTabName()
        {
            return String.Empty;
        }
    }
}
