using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronicaCreaXml
{
    // COM-visible classes support only default constructors.

    [ComVisible(true)]
    [ProgId("Welsavio.FatturaElettronicaCreaXml.VerificaTracciato")]
    [Guid("21DBFC28-E936-4D1A-80B7-6131FEB285C1")]
    [ClassInterface(ClassInterfaceType.None)]
    public partial class VerificaDatiDoc : IVerificaDatiDoc
    {
        /// <summary>
        /// The messages of the company data check followed by those of the invoice data check,
        /// or null when neither reports anything.
        /// </summary>
        public string Esito(TestataDoc testataDoc)
        {
            string esito = testataDoc.ControlloDatiAzienda(testataDoc.DatiAzienda) + testataDoc.ControlloDatiFattura(testataDoc);
            return esito.Length > 0 ? esito : null;
        }
    }
}
