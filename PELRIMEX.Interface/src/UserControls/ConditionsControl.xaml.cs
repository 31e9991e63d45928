/*
 * Supplies the row view model for the condition editor and the helpers its templates use.
 * ModelCondition holds a field, a criterion and a term. Setting Field recomputes the row through
 * UpdateFieldValues, which picks the field's first criterion, wraps the field in a
 * ModelConditionField and, for author or library fields, builds the term choices from the shared
 * ModelLocation. TermTemplateSelector then chooses the term editor from the ModelField's criteria
 * type, and Extensions brings a list item into view once its container exists.
 */
namespace PELRIMEX.Interface.UserControls
{
    #region Name Space Inclusions

    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows;
    using PELRIMEX.Common.Interface.Models;
    using PELRIMEX.Core.Entities.Search;
    using PELRIMEX.Core.Entities.Search.Fields;
    using PELRIMEX.Core.Entities.Search.Criterias;
    using PELRIMEX.Core.Entities.Search.Types;
    using PELRIMEX.Core.Services;

    #endregion

    public static class Extensions
    {
        /// <summary>
        /// ContainerFromItem returns null when no container has been generated for the item, for
        /// example when it is not realized yet; the call then does nothing.
        /// </summary>
        public static void ScrollIntoView(this ItemsControl control, object item)
        {
            FrameworkElement element = control.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
            if (element == null)
            {
                return;
            }

            element.BringIntoView();
        }

        /// <summary>
        /// Scrolls to the last item; on an empty control it does nothing.
        /// </summary>
        public static void ScrollIntoView(this ItemsControl control)
        {
            if (control.Items.Count == 0)
            {
                return;
            }

            object objLastItem = control.Items[control.Items.Count - 1];

            control.ScrollIntoView(objLastItem);
        }
    }

    /// <summary>
    /// Pairs a field with the row that owns it, so a term template bound to ModelField can still
    /// reach the row.
    /// </summary>
    public class ModelConditionField
    {
        private ISearchField _objField;
        private ModelCondition _objParentCondition;

        public ModelConditionField(ModelCondition objParent, ISearchField objField)
        {
            _objField = objField;
            _objParentCondition = objParent;
        }

        public ModelCondition ParentCondition
        {
            get { return _objParentCondition; }
        }

        public ISearchField OriginalField
        {
            get { return _objField; }
        }
    }

    public class ModelCondition : INotifyPropertyChanged
    {
        private ModelLocation _objLocation;
        private ModelConditionField _objModelField;
        private ISearchField _objField;
        private ISearchCriteria _objCriteria;
        /// <summary>
        /// Choices for the term editor; null for fields other than author or library fields.
        /// </summary>
        private object[] _arrAvailableTerms;
        private object _objTerm;
        private bool _bCanRemove = false;

        public ModelCondition(ModelLocation objLocation, bool bCanRemove)
        {
            _objLocation = objLocation;
            _bCanRemove = bCanRemove;
        }

        /// <summary>
        /// Field must be assigned first because its setter resets Criteria and may replace Term;
        /// the source criterion and original term are restored afterwards. objOriginalCondition
        /// must not be null.
        /// </summary>
        public ModelCondition(ModelLocation objLocation, SearchCondition objOriginalCondition, bool bCanRemove)
        {
            _objLocation = objLocation;
            this.Field = objOriginalCondition.Field;
            this.Criteria = objOriginalCondition.Criteria;
            this.Term = objOriginalCondition.OriginalTerm;
            _bCanRemove = bCanRemove;
        }

        #region Private Methods

        /// <summary>
        /// Recomputes everything that depends on the field, then notifies the four dependent
        /// properties; the Field setter raises the Field notification itself afterwards.
        /// </summary>
        private void UpdateFieldValues()
        {
            // The old term is cleared when there is no criteria, or when the new field's criteria
            // type class differs from the old one; otherwise it is kept across field changes. A
            // null field also clears the term.
            if (_objField == null || _objCriteria == null || _objCriteria.CriteriaType == null ||
                _objCriteria.CriteriaType.GetType() != _objField.CriteriaType.GetType())
            {
                _objTerm = null;
            }

            _arrAvailableTerms = null;
            _objCriteria = null;
            _objModelField = null;

            if (_objField != null)
            {
                _objModelField = new ModelConditionField(this, _objField);

                if( _objField is AuthorField)
                {
                    _arrAvailableTerms = GetAuthors();
                }
                else if(_objField is LibraryField)
                {
                    _arrAvailableTerms = GetLibraries();
                }

                // The criterion is reset to the field type's first available one, so every field
                // type must offer at least one.
                _objCriteria = _objField.CriteriaType.AvaliableCriterias[0];

                if (_arrAvailableTerms != null && _arrAvailableTerms.Length > 0)
                {
                    // A non-empty choice list overrides any term kept by the check above. For
                    // example, switching to an author field whose location has two authors selects
                    // the first author even if a term survived the type check.
                    _objTerm = _arrAvailableTerms[0];
                }
            }

            FirePropertyChanged("ModelField");
            FirePropertyChanged("AvailableTerms");
            FirePropertyChanged("Criteria");
            FirePropertyChanged("Term");
        }

        /// <summary>
        /// One entry per author of the row's location, in the location's order; the row needs a
        /// location for this to work.
        /// </summary>
        private object[] GetAuthors()
        {
            List<object> lstValues = new List<object>();

            foreach (ModelAuthor objAuthor in _objLocation.Authors)
            {
                lstValues.Add(objAuthor.Author);
            }

            return lstValues.ToArray();
        }

        /// <summary>
        /// Flattens the libraries of every author into one list; a library listed under two authors
        /// appears twice.
        /// </summary>
        private object[] GetLibraries()
        {
            List<object> lstValues = new List<object>();

            foreach (ModelAuthor objAuthor in _objLocation.Authors)
            {
                foreach (ModelLibrary objLibrary in objAuthor.Libraries)
                {
                    lstValues.Add(objLibrary.Library);
                }
            }

            return lstValues.ToArray();
        }

        #endregion

        #region Properties

        public ISearchField Field
        {
            set
            {
                _objField = value;
                this.UpdateFieldValues();
                this.FirePropertyChanged("Field");
            }
            get
            {
                return _objField;
            }
        }

        public ModelConditionField ModelField
        {
            get
            {
                return _objModelField;
            }
        }

        /// <summary>
        /// Only stores the value and notifies; unlike Field, it does not touch the term or the
        /// choices.
        /// </summary>
        public ISearchCriteria Criteria
        {
            set
            {
                _objCriteria = value;
                this.FirePropertyChanged("Criteria");
            }
            get
            {
                return _objCriteria;
            }
        }

        public object[] AvailableTerms
        {
            get
            {
                return _arrAvailableTerms;
            }
        }

        /// <summary>
        /// Stores any value as-is; GetConditions treats null as an unfilled row.
        /// </summary>
        public object Term
        {
            set
            {
                _objTerm = value;
                this.FirePropertyChanged("Term");
            }
            get
            {
                return _objTerm;
            }
        }

        /// <summary>
        /// Fixed at construction; the remove button handler checks it.
        /// </summary>
        public bool CanRemove
        {
            get { return _bCanRemove; }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void FirePropertyChanged(string sPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        #endregion
    }

    public class TermTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// The content is the row's ModelField, which is null until a field is set; a null item
        /// falls back to the base selection.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // FindResource searches from the container upward, so the named templates must be
            // reachable from the list item.
            FrameworkElement element = container as FrameworkElement;
            ModelConditionField modelField = item as ModelConditionField;
            if (modelField == null)
            {
                return base.SelectTemplate(item, container);
            }

            // String field types use the text template and author or library types use the combo
            // box template; any other type also falls back to the text template.
            if (modelField.OriginalField.CriteriaType is StringFieldType)
            {
                return element.FindResource("StringTermTemplate") as DataTemplate;
            }

            if (modelField.OriginalField.CriteriaType is AuthorFieldType ||
                modelField.OriginalField.CriteriaType is LibraryFieldType)
            {
                return element.FindResource("ComboBoxTermTemplate") as DataTemplate;
            }

            return element.FindResource("StringTermTemplate") as DataTemplate;
        }
    }
}
