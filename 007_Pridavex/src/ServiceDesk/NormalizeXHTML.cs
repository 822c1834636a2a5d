/*
 * Turns HTML fragments into well-formed XHTML. NormalizeXHTML self-closes br, hr and img tags
 * through NormalizeTag and drops any separate closing tags for them. It then wraps the result in
 * an XHTML div when the result can't load as a single-rooted XML document. isHtmlFormated reports
 * whether text looks like HTML at all.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Pridavex.ServiceDesk
{
    public class NormalizeXHtml
    {
        /// <summary>
        /// The tag name is captured up to a space or '&gt;', and \1 requires the closing tag to
        /// repeat it. So "&lt;b&gt;x&lt;/b&gt;" matches, but "a &lt; b" does not.
        /// </summary>
        private const String REGEX_PATTERN_HTML = @"<\s*([^ >]+)[^>]*>.*?<\s*/\s*\1\s*>";
        private const String REGEX_PATTERN_BR = @"<br[^\>]*\/?>";
        private const String REGEX_PATTERN_HR = @"<hr[^\>]*\/?>";
        private const String REGEX_PATTERN_IMG = @"<img[^\>]*\/?>";

        private String NormalizeTag(String pattern, String template)
        {
            MatchCollection mc = Regex.Matches(template, pattern, RegexOptions.IgnoreCase);
            if (mc.Count == 0)
            {
                return template;
            }

            int startIndex = 0;
            StringBuilder output = new StringBuilder();

            foreach (Match m in mc)
            {
                if (m.Index > startIndex)
                {
                    output.Append(template.Substring(startIndex, m.Index - startIndex));
                }
                String match = m.Value;
                // Each match holds exactly one '>', where the pattern stops, so Replace turns
                // "<br>" into "<br/>" and leaves "<br />" alone.
                if (!match.Substring(match.Length - 2).Equals("/>"))
                {
                    match = match.Replace(">", "/>");
                }
                output.Append(match);
                startIndex = m.Index + m.Value.Length;
            }
            if (startIndex < template.Length)
            {
                output.Append(template.Substring(startIndex));
            }

            return output.ToString();
        }

        private String CreateRootElement(String xmlElements)
        {
            return "<div xmlns='http://www.w3.org/1999/xhtml'>" + xmlElements + "</div>";
        }
        
        public String NormalizeXHTML(String text)
        {
            string content = text;
            // Close br tags
            content = NormalizeTag(REGEX_PATTERN_BR, content);
            string p = @"<\/br>";
            // Closing tags left over from "<br></br>" pairs are removed, since the opening tag is
            // now self-closed.
            content = Regex.Replace(content, p, "", RegexOptions.IgnoreCase);            

            // Close hr tags
            content = NormalizeTag(REGEX_PATTERN_HR, content);
            p = @"<\/hr>";
            content = Regex.Replace(content, p, "", RegexOptions.IgnoreCase);            

            // Close img tags            
            content = NormalizeTag(REGEX_PATTERN_IMG, content);
            p = @"<\/img>";
            content = Regex.Replace(content, p, "", RegexOptions.IgnoreCase);            
            
            // Check the XML output if it needs a root element
            try
            {
                var xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.XmlResolver = null;
                // Loading is only a test: the parsed document is discarded and content itself is
                // returned.
                xmlDoc.LoadXml(content);
            }
            catch (XmlException e)
            {
                var message = e.Message;
                // Only these two load errors cause wrapping, as for "a<br/>b" or "<p/><p/>". Any
                // other XmlException leaves content unchanged.
                if (message.StartsWith("There are multiple root elements.") || message.StartsWith("Data at the root level is invalid."))
                {
                    content = CreateRootElement(content);
                }                
            }                                                

            return content;            
        }

        public bool isHtmlFormated(String text)
        {
            return Regex.IsMatch(text, REGEX_PATTERN_HTML, RegexOptions.IgnoreCase) ||
                Regex.IsMatch(text, REGEX_PATTERN_BR, RegexOptions.IgnoreCase ) ||
                Regex.IsMatch(text, REGEX_PATTERN_HR, RegexOptions.IgnoreCase ) ||
                Regex.IsMatch(text, REGEX_PATTERN_IMG, RegexOptions.IgnoreCase);
        }
    }
}
