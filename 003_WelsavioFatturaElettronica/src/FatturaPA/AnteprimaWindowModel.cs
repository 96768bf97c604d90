namespace Welsavio.FatturaElettronica.FatturaPA
{
    /// <summary>
    /// View model of AnteprimaWindow: the preview of one received invoice.
    /// </summary>
    public class AnteprimaWindowModel : AnteprimaWindowModelBase
    {
        public FiltriFatturePassive Filtri { get; } = new FiltriFatturePassive();
    }
}
