/*
 * Exposes the complementary-treatment results and inputs of a shared sewage-disposal calculation
 * to WPF bindings. Read-only numbers are formatted with two decimals in the current UI culture,
 * mostly with a unit suffix. Editable numbers are parsed back with that same culture and written
 * into the calculation. Derived values are read from the calculation object, so each setter raises
 * change notifications for every display property that depends on it, and the bindings then
 * re-read them. The visibility properties show or hide controls based on the false-bottom choice
 * and on threshold checks.
 */
using System;
using System.Windows;
using System.ComponentModel;
using PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model;

namespace PELRIMEX.MEP.Interface.UInterfaces.SewageDisposal.ViewModel
{
    /// <summary>
    /// Class 化粪池Calc Wizard Class VM
    /// </summary>
    public class SewageDisposalComplementaryTreatmentVM : SewageDisposalPageBaseVM
    {
        #region 构造函数
        /// <summary>
        /// The base class stores the calculation in _objCalc. Every property here reads or writes
        /// that same object, so the other wizard pages see these edits.
        /// </summary>
        public SewageDisposalComplementaryTreatmentVM(Calculation.SewageDisposal.Model.SewageDisposalCalc objCalc)
            :base(objCalc)
        {
            
        }
        #endregion

        #region 公共属性
        /// <summary>
        /// 水力滞留时间
        /// </summary>
        public String HydraulicRetentionTime
        {
            get
            {
                // F2 in the current UI culture turns 3.456 into "3.46 dias" under en-US and "3,46
                // dias" under pt-BR.
                return _objCalc.HydraulicRetentionTime.ToString("F2", System.Globalization.CultureInfo.CurrentUICulture) + " dias";
            }
        }
        /// <summary>
        /// 过滤器层体积
        /// </summary>
        public String FilterBedVolume
        {
            get
            {
                // The unit is appended with no space, so 1500 shows as "1500.00L" under en-US.
                return _objCalc.FilterBedVolume.ToString("F2", System.Globalization.CultureInfo.CurrentUICulture) + "L";
            }
        }
        /// <summary>
        /// 虚底
        /// </summary>
        public EnFalseBottom FalseBottom
        {
            get
            {
                return _objCalc.FalseBottom;
            }
            // After the choice is stored, this notifies the visibility flags and the filter-bed
            // height and warning, so their bindings re-read them. Any new property that depends on
            // FalseBottom must be added to this list, or its binding keeps showing the old value.
            set
            {
                _objCalc.FalseBottom = value;
                OnPropertyChanged("FalseBottom");
                OnPropertyChanged("UseFalseBottomVisib");
                OnPropertyChanged("NotUseFalseBottom");
                OnPropertyChanged("FilterBedTotalHeight");
                OnPropertyChanged("FilterBedTotalHeightWarning");
                OnPropertyChanged("NozzleNumberVisib");
                OnPropertyChanged("HolesNumberVisib");
                OnPropertyChanged("HolesDiameterVisib");
            }
        }
        /// <summary>
        /// 不使用虚底时显示
        /// </summary>
        public System.Windows.Visibility UseFalseBottomVisib
        {
            get
            {
                // The control is visible only when FalseBottom is NOTUSE, the same condition used
                // by NotUseFalseBottom, HolesNumberVisib and HolesDiameterVisib.
                if (_objCalc.FalseBottom != EnFalseBottom.NOTUSE)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// 不使用虚底
        /// </summary>
        public Boolean NotUseFalseBottom
        {
            get
            {
                // Boolean twin of UseFalseBottomVisib, for bindings that need true or false
                // instead of a Visibility.
                if (_objCalc.FalseBottom == EnFalseBottom.NOTUSE)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// 栳栅总高
        /// </summary>
        public String FilterBedTotalHeight
        {
            get
            {
                return _objCalc.FilterBedTotalHeight.ToString("F2", System.Globalization.CultureInfo.CurrentUICulture);
            }
            set
            {
                // Text that fails to parse leaves the stored height unchanged, but both
                // notifications still fire. The box is then redrawn from the last valid value, so
                // typing "abc" over 1.50 snaps back to "1.50". AllowThousands lets "1,200.5" parse
                // as 1200.5 under en-US.
                Double dValue = 0.0;
                if (Double.TryParse(value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.CurrentUICulture, out dValue))
                {
                    _objCalc.FilterBedTotalHeight = dValue;
                }
                OnPropertyChanged("FilterBedTotalHeight");
                OnPropertyChanged("FilterBedTotalHeightWarning");
            }
        }
        /// <summary>
        /// 栳栅总高警告
        /// </summary>
        public Visibility FilterBedTotalHeightWarning
        {
            get
            {
                // The warning shows for any height below 1.2. A height of exactly 1.2 hides it,
                // and so does the unparsed default kept after bad input, provided that default is
                // 1.2 or more.
                if (_objCalc.FilterBedTotalHeight<1.2)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// 栳栅以上的环境高度
        /// </summary>
        public String FilterEnvironmentHeight
        {
            get
            {
                // Display only, with "m" appended and no setter, so this value is never edited
                // through this page.
                return _objCalc.FilterEnvironmentHeight.ToString("F2", System.Globalization.CultureInfo.CurrentUICulture) + "m";
            }
        }
        /// <summary>
        /// 溢流槽孔洞
        /// </summary>
        public String GutterHeight
        {
            get
            {
                return _objCalc.GutterHeight.ToString("F2", System.Globalization.CultureInfo.CurrentUICulture);
            }
            // Uses the same parse rule as FilterBedTotalHeight: bad text keeps the old value and
            // still refreshes the box. TotalHeightOfAnaerobicFilter is notified too, so the total
            // is read again from the calculation after the change.
            set
            {
                Double dValue = 0.0;
                if (Double.TryParse(value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.CurrentUICulture, out dValue))
                {
                    _objCalc.GutterHeight = dValue;
                }
                OnPropertyChanged("GutterHeight");
                OnPropertyChanged("TotalHeightOfAnaerobicFilter");
            }
        }
        /// <summary>
        /// 溢流槽空隙
        /// </summary>
        public String SpareHeight
        {
            get
            {
                return _objCalc.SpareHeight.ToString("F2", System.Globalization.CultureInfo.CurrentUICulture);
            }
            // The parse and notify pattern matches GutterHeight; the total height is re-read after
            // each edit, even an edit that fails to parse.
            set
            {
                Double dValue = 0.0;
                if (Double.TryParse(value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.CurrentUICulture, out dValue))
                {
                    _objCalc.SpareHeight = dValue;
                }
                OnPropertyChanged("SpareHeight");
                OnPropertyChanged("TotalHeightOfAnaerobicFilter");
            }
        }
        /// <summary>
        /// 厌氧生物过滤池总高度
        /// </summary>
        public String TotalHeightOfAnaerobicFilter
        {
            get
            {
                // Read-only total, refreshed through the GutterHeight and SpareHeight setters, and
                // shown with two decimals and "m".
                return _objCalc.TotalHeightOfAnaerobicFilter.ToString("F2", System.Globalization.CultureInfo.CurrentUICulture) + "m";
            }
        }
        /// <summary>
        /// 过滤器直径
        /// </summary>
        public String FilterDiameter
        {
            get
            {
                return _objCalc.FilterDiameter.ToString("F2", System.Globalization.CultureInfo.CurrentUICulture) + "m";
            }
        }
        /// <summary>
        /// 过滤器面积
        /// </summary>
        public String FilterArea
        {
            get
            {
                // The square-metre suffix follows two decimals, so 0.785 shows as "0.79m²" under
                // en-US.
                return _objCalc.FilterArea.ToString("F2", System.Globalization.CultureInfo.CurrentUICulture) + "m²";
            }
        }
        /// <summary>
        /// 喷嘴(Bocais)数量
        /// </summary>
        public int NozzleNumber
        {
            get
            {
                // Raw count from the calculation, with no formatting; whether it is shown is
                // decided by NozzleNumberVisib.
                return _objCalc.NozzleNumber;
            }
        }
        /// <summary>
        /// 喷嘴(Bocais)可见
        /// </summary>
        public System.Windows.Visibility NozzleNumberVisib
        {
            get
            {
                // The count shows only when there is no false bottom and FilterArea is strictly
                // greater than SewageDisposalCalc.AREA_PER_NOZZLE. An area exactly equal to that
                // constant keeps it collapsed. This flag is notified only from the FalseBottom
                // setter.
                if (_objCalc.FalseBottom != EnFalseBottom.NOTUSE)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    if (_objCalc.FilterArea>SewageDisposalCalc.AREA_PER_NOZZLE)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
            }
        }
        /// <summary>
        /// 凿槽类型
        /// </summary>
        public EnGrooveType GrooveType
        {
            get
            {
                return _objCalc.GrooveType;
            }
            // Writes the choice straight into the calculation and raises a notification for
            // GrooveType alone.
            set
            {
                _objCalc.GrooveType = value;
                OnPropertyChanged("GrooveType");
            }
        }
        /// <summary>
        /// 凿槽数量
        /// </summary>
        public int GrooveNumber
        {
            get
            {
                // Read-only count taken from the calculation and bound without formatting.
                return _objCalc.GrooveNumber;
            }
        }
        /// <summary>
        /// 过滤材料规格
        /// </summary>
        public EnFilterMaterialEspecification FilterMaterialEspecification
        {
            get
            {
                return _objCalc.FilterMaterialEspecification;
            }
            set
            {
                // Stores the selected material in the calculation and notifies only this property.
                _objCalc.FilterMaterialEspecification = value;
                OnPropertyChanged("FilterMaterialEspecification");
            }
        }
        /// <summary>
        /// 排水孔洞数量
        /// </summary>
        public int HolesNumber
        {
            get
            {
                return _objCalc.HolesNumber;
            }
        }
        /// <summary>
        /// 排水孔洞数量可见
        /// </summary>
        public System.Windows.Visibility HolesNumberVisib
        {
            get
            {
                // Hole count is shown in exactly the case where UseFalseBottomVisib is visible,
                // that is, when FalseBottom is NOTUSE.
                if (_objCalc.FalseBottom == EnFalseBottom.NOTUSE)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// 排水孔洞直径
        /// </summary>
        public String HolesDiameter
        {
            get
            {
                // Two decimals with an "m" suffix; 0.1 shows as "0.10m" under en-US.
                return _objCalc.HolesDiameter.ToString("F2", System.Globalization.CultureInfo.CurrentUICulture) + "m";
            }
        }
        /// <summary>
        /// 排水孔洞直径可见
        /// </summary>
        public Visibility HolesDiameterVisib
        {
            get
            {
                // Shares its condition with HolesNumberVisib, so the hole count and diameter
                // always appear or hide together.
                if (_objCalc.FalseBottom == EnFalseBottom.NOTUSE)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        #endregion
        #region public override
        public override string DisplayName
        {
            // The title comes from the shared base-class field DISPLAY_NAME_COMPLEMENTAR.
            get { return DISPLAY_NAME_COMPLEMENTAR; }
        }

        /// <summary>
        /// Performs no checks and always reports success for this page.
        /// </summary>
        internal override bool CheckMessage()
        {
            //do nothing
            return true;
        }
        #endregion
    }
}
