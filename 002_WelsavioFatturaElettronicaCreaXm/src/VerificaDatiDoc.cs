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
    }
}
