// Stand-in for mshtml, the browser's HTML document (the Microsoft.mshtml interop, which can't be
// had here). Declarations only: no page's document is of this type, so the order page never
// yields a licence key and the purchase answers unpaid.
namespace mshtml
{
    public interface IHTMLElement
    {
        string innerHTML { get; }
    }

    public interface HTMLDocument
    {
        IHTMLElement documentElement { get; }
    }
}
