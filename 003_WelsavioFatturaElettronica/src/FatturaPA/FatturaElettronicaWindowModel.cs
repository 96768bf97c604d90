/*
 * Holds the invoice shown by the window and tells bound views when it is replaced. The window sets
 * Fattura once after loading its markup, and the setter raises PropertyChanged through both helper
 * methods, which read the same event.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    /// <summary>
    /// Provides the data-binding logic for the FatturaElettronicaWindow.xaml Window.
    /// </summary>
    internal class FatturaElettronicaWindowModel : System.ComponentModel.INotifyPropertyChanged
    {
        #region Private Members

        private FatturaElettronicaType fattura;

        #endregion
        #region Properties

        public FatturaElettronicaType Fattura
        {
            get
            {
                return fattura;
            }
            set
            {
                // The check uses the type's != operator, so assigning a value that passes as equal
                // raises no event.
                if (this.fattura != value)
                {
                    this.fattura = value;
                    this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Fattura)));
                    this.OnNotifyPropertyChanged(nameof(Fattura));
                }
            }
        }

        #endregion
        #region INotifyPropertyChanged implementation

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Builds new event arguments from the name and sends them to every current subscriber. It
        /// does nothing when nobody is subscribed.
        /// </summary>
        protected void OnNotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs eventArgs)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // subscriber list.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, eventArgs);
        }

        #endregion
    }
}
