/*
 * Hosts one electronic invoice in a window, handing it to the view model that the markup keeps as
 * a resource so bindings can show it.
 */
using System.Windows.Controls;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    /// <summary>
    /// Interaction logic for FatturaElettronicaWindow.xaml
    /// </summary>
    internal partial class FatturaElettronicaWindow : System.Windows.Window
    {
        #region Properties

        /// <summary>
        /// Get viewmodel
        /// </summary>
        private FatturaElettronicaWindowModel VM
        {
            // Looks the resource up again on each read, and throws if no resource has that key.
            get { return (FatturaElettronicaWindowModel)this.FindResource("ViewModel"); }
        }

        #endregion
        #region Constructors

        public FatturaElettronicaWindow(FatturaElettronicaType fattura)
        {
            // Must run before VM is read, because it loads the markup resources the lookup
            // searches.
            InitializeComponent();
            VM.Fattura = fattura;
        }
        #endregion
    }
}
