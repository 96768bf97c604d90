using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Schema;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(Namespace = "http://www.fatturapa.gov.it/sdi/messaggi/v1.0")]
    public class RiferimentoFattura_Type : INotifyPropertyChanged
    {
        private string numeroFatturaField;

        private string annoFatturaField;

        private string posizioneFatturaField;

        [XmlElement(Form = XmlSchemaForm.Unqualified, DataType = "normalizedString")]
        public string NumeroFattura
        {
            get
            {
                return numeroFatturaField;
            }
            set
            {
                if (string.Equals(numeroFatturaField, value, StringComparison.Ordinal))
                    return;

                numeroFatturaField = value;
                RaisePropertyChanged("NumeroFattura");
            }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified, DataType = "nonNegativeInteger")]
        public string AnnoFattura
        {
            get
            {
                return annoFatturaField;
            }
            set
            {
                if (string.Equals(annoFatturaField, value, StringComparison.Ordinal))
                    return;

                annoFatturaField = value;
                RaisePropertyChanged("AnnoFattura");
            }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified, DataType = "positiveInteger")]
        public string PosizioneFattura
        {
            get
            {
                return posizioneFatturaField;
            }
            set
            {
                if (string.Equals(posizioneFatturaField, value, StringComparison.Ordinal))
                    return;

                posizioneFatturaField = value;
                RaisePropertyChanged("PosizioneFattura");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
