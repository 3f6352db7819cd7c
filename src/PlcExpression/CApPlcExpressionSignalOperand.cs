/*
 * Expression operand that shows a signal in the expression editor: black text captioned with Name,
 * the wrapped item in Object, and a signal icon.
 */
namespace SolroTor.PlcExpression
{
    using Tecnomatix.Engineering;
    using Tecnomatix.Engineering.Ui.WPF;
    using System.Windows.Media.Imaging;
    using System.Windows.Media;
    using System;

    internal class CApPlcExpressionSignalOperand : ITxExpressionOperand, ITxExpressionElement
    {
        private BitmapSource m_image;

        public BitmapSource Image
        {
            get
            {
                // The icon is loaded from a pack URI in the application's resources on first read
                // and cached in m_image for later reads.
                if (m_image == null)
                {
                    m_image = new BitmapImage(new Uri("pack://application:,,,/SolroTor;component/LBEditor/Icons/signal.ico"));
                }
                return m_image;
            }
        }

        public object Object { get; set; }

        public string Name { get; set; }

        public Color TextColor { get { return Colors.Black; } }

        public string Caption { get { return Name; } }
    }
}
