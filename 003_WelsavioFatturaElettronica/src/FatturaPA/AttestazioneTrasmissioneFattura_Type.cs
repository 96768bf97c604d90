using System;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Xml.Schema;
using System.ComponentModel;
using System.CodeDom.Compiler;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlRoot("AttestazioneTrasmissioneFattura", Namespace = "http://www.fatturapa.gov.it/sdi/messaggi/v1.0", IsNullable = false)]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(Namespace = "http://www.fatturapa.gov.it/sdi/messaggi/v1.0")]
    public class AttestazioneTrasmissioneFattura_Type : INotifyPropertyChanged
    {
        private string identificativoSdIField;
        private string nomeFileField;
        private DateTime dataOraRicezioneField;
        private RiferimentoArchivio_Type riferimentoArchivioField;
        private Destinatario_Type destinatarioField;
        private string messageIdField;
        private string pecMessageIdField;
        private string noteField;
        private string hashFileOriginaleField;
        private SignatureType signatureField;
        private string versioneField;

        public AttestazioneTrasmissioneFattura_Type()
        {
            this.versioneField = "1.0";
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified, DataType = "integer")]
        public string IdentificativoSdI
        {
            get { return identificativoSdIField; }
            set
            {
                if (string.Equals(identificativoSdIField, value, StringComparison.Ordinal))
                    return;
                identificativoSdIField = value;
                RaisePropertyChanged("IdentificativoSdI");
            }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string NomeFile
        {
            get { return nomeFileField; }
            set
            {
                if (string.Equals(nomeFileField, value, StringComparison.Ordinal))
                    return;
                nomeFileField = value;
                RaisePropertyChanged("NomeFile");
            }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public DateTime DataOraRicezione
        {
            get { return dataOraRicezioneField; }
            set
            {
                if (DateTime.Equals(dataOraRicezioneField, value))
                    return;
                dataOraRicezioneField = value;
                RaisePropertyChanged("DataOraRicezione");
            }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public RiferimentoArchivio_Type RiferimentoArchivio
        {
            get { return riferimentoArchivioField; }
            set
            {
                if (object.Equals(riferimentoArchivioField, value))
                    return;
                riferimentoArchivioField = value;
                RaisePropertyChanged("RiferimentoArchivio");
            }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public Destinatario_Type Destinatario
        {
            get { return destinatarioField; }
            set
            {
                if (object.Equals(destinatarioField, value))
                    return;
                destinatarioField = value;
                RaisePropertyChanged("Destinatario");
            }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string MessageId
        {
            get { return messageIdField; }
            set
            {
                if (string.Equals(messageIdField, value, StringComparison.Ordinal))
                    return;
                messageIdField = value;
                RaisePropertyChanged("MessageId");
            }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string PecMessageId
        {
            get { return pecMessageIdField; }
            set
            {
                if (string.Equals(pecMessageIdField, value, StringComparison.Ordinal))
                    return;
                pecMessageIdField = value;
                RaisePropertyChanged("PecMessageId");
            }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string Note
        {
            get { return noteField; }
            set
            {
                if (string.Equals(noteField, value, StringComparison.Ordinal))
                    return;
                noteField = value;
                RaisePropertyChanged("Note");
            }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string HashFileOriginale
        {
            get { return hashFileOriginaleField; }
            set
            {
                if (string.Equals(hashFileOriginaleField, value, StringComparison.Ordinal))
                    return;
                hashFileOriginaleField = value;
                RaisePropertyChanged("HashFileOriginale");
            }
        }

        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature
        {
            get { return signatureField; }
            set
            {
                if (object.Equals(signatureField, value))
                    return;
                signatureField = value;
                RaisePropertyChanged("Signature");
            }
        }

        [XmlAttribute]
        public string versione
        {
            get { return versioneField; }
            set
            {
                if (string.Equals(versioneField, value, StringComparison.Ordinal))
                    return;
                versioneField = value;
                RaisePropertyChanged("versione");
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
