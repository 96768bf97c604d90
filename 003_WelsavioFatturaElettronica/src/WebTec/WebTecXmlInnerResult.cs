/*
 * Abstract base that adds the Valido and __clz string fields to WebTecInnerResult.
 */
namespace Welsavio.FatturaElettronica.WebTec
{
    abstract class WebTecXmlInnerResult : WebTecInnerResult
    {
        public string Valido { get; set; }

        public string __clz { get; set; }

    }
}
