// Stand-in for the platform's data-aware utilities (Hermes.UtilDataAware): the translation of a text into
// a language. The stand-in has one language, so a text is its own translation.
namespace Hermes
{
    public partial class UtilDataAware
    {
        public string Translate(string text, string languageCode)
        {
            return text;
        }
    }
}
