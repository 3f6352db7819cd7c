// Stand-in for the host application's internal WPF controls assembly; not the product's code.
// A xaml file reaches the host's window and expression editor through this assembly's name.
using System.Runtime.CompilerServices;

[assembly: TypeForwardedTo(typeof(Tecnomatix.Engineering.Ui.WPF.TxWindow))]
[assembly: TypeForwardedTo(typeof(Tecnomatix.Engineering.Ui.WPF.TxExpressionEditor))]
