/*
 * Describes one callable function in the expression editor, either built-in and identified by
 * Index, or user-defined and identified by Name. The builder reads Index, NumOfParameters and
 * IsUserFunction to split arguments and choose how to add the call. For user functions, the
 * display properties look up their text by Name from the user-function utilities each time they
 * are read.
 */
using System;
using System.Linq;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.Ui.WPF;

namespace SolroTor.PlcExpression
{
    internal class CApPlcExpressionFunctionOperand : ITxExpressionFunctionOperand
    {
        public CApPlcExpressionFunctionOperand()
        {
            IsUserFunction = false;
        }

        /// <summary>
        /// The builder casts Index to TxPlcExpressionFunctionType for built-ins, and
        /// NumOfParameters sets how many delimiter-separated arguments it accepts.
        /// </summary>
        public int Index { get; set; }
        public int NumOfParameters { get; set; }

        public bool IsUserFunction { get; set; }

        System.Windows.Media.Imaging.BitmapSource m_image;
        /// <summary>
        /// The icon is loaded on first read and then cached in m_image.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource Image
        {
            get
            {
                if (m_image == null)
                {
                    m_image = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/SolroTor;component/LBEditor/Icons/Functions.ico"));
                }
                return m_image;
            }
        }

        public Object Object
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public System.Windows.Media.Color TextColor
        {
            get { return System.Windows.Media.Colors.DarkRed; }
        }

        /// <summary>
        /// Empty for built-ins. A user function with no stored description shows its name followed
        /// by the MISSINGDESCRIPTION resource string.
        /// </summary>
        public string Description
        {
            get
            {
                if (IsUserFunction)
                {
                    string descr = Tecnomatix.Engineering.PrivateImplementationDetails.TxLogicBehaviorUserFunctionUtilities.GetInstance().GetUserFunctionDescription(Name);
                    if (string.IsNullOrEmpty(descr))
                    {
                        return Name + " " + SolroTor.LBEditor.CApLBEditorServices.GetResourceManager().GetString("MISSINGDESCRIPTION");
                    }
                    else
                    {
                        return descr;
                    }
                }
                return "";
            }
        }

        string category;
        /// <summary>
        /// The setter only matters for built-in functions. For user functions, the getter always
        /// asks the utilities and falls back to the MISSING_CATEGORY resource.
        /// </summary>
        public string Category
        {
            get
            {
                if (IsUserFunction)
                {
                    string cat = Tecnomatix.Engineering.PrivateImplementationDetails.TxLogicBehaviorUserFunctionUtilities.GetInstance().GetUserFunctionCategory(Name);
                    
                    if (string.IsNullOrEmpty(cat))
                    {
                        return SolroTor.LBEditor.CApLBEditorServices.GetResourceManager().GetString("MISSING_CATEGORY");
                    }
                    return cat;
                }
                return category;
            }
            set
            {
                category = value;
            }
        }

        /// <summary>
        /// For a user function with parameter names p1 and p2 the caption is Name (p1,p2), with a
        /// space before the bracket. Built-ins append the string CApLBEditorServices builds from
        /// NumOfParameters.
        /// </summary>
        public string Caption
        {
            get
            {
                if (IsUserFunction)
                {

                    object param_names_obj = new System.Collections.ArrayList();
                    string caption = " (";
                    Tecnomatix.Engineering.PrivateImplementationDetails.TxLogicBehaviorUserFunctionUtilities.GetInstance().GetUserFunctionParametersNames(Name , ref param_names_obj);
                    System.Collections.ArrayList param_names = param_names_obj as System.Collections.ArrayList;
                    int numofparams = 0;
                    foreach (string param_name in param_names)
                    {
                        caption += param_name;
                        numofparams++;
                        if (numofparams < param_names.Count)
                            caption += ",";
                    }
                    caption += ")";
                    return Name + caption;

                }
                return Name + SolroTor.LBEditor.CApLBEditorServices.GetFunctionParametersString(this.NumOfParameters);
            }
        }

    }
}
