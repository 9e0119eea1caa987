/*
 * Loads a chat log file line by line into messages keyed by sequential IDs, then lets callers
 * highlight, silence, recolour or restore messages one at a time or by username, and export the
 * messages that are not silenced as plain text, HTML or BBCode. ChatLog<T> owns the ID-to-message
 * dictionary and builds each message through T's parameterless constructor and LoadFromString.
 * UruChatLog layers formatting on top of it, reaching messages only through GetMessage. The
 * per-user, text and BBCode loops walk IDs 0 to Length-1, which are the IDs a single load into an
 * empty log assigns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;

namespace UruLogEditor
{
    class ChatLog<T> where T : ChatMessage, new()
    {
        /// <summary>
        /// Next ID to hand out; it is never reset, so a second LoadFromFile continues numbering
        /// after the previous file's last line.
        /// </summary>
        private int currentId = 0;
        private Dictionary<int, T> _messages;
        public ChatLog()
        {
            _messages = new Dictionary<int, T>();
        }
        public ChatLog(string filename)
        {
            _messages = new Dictionary<int, T>();
            LoadFromFile(filename);
        }
        public void LoadFromFile(string filename)
        {
            T message;
            TextReader reader = new StreamReader(filename);
            try
            {
                // Peek returns -1 at end of stream, so every remaining line, blank ones included,
                // becomes one message.
                while (reader.Peek() > -1)
                {
                    message = new T();
                    message.ID = currentId++;
                    message.LoadFromString(reader.ReadLine());
                    // IDs never repeat because currentId only increments, so Add does not meet a
                    // duplicate key here.
                    _messages.Add(message.ID, message);
                }
            }
            finally
            {
                // Close runs even when LoadFromString or Add throws, so the file is released;
                // messages added before the failure stay in the dictionary.
                reader.Close();
            }
        }
        public IEnumerable<T> Messages
        {
            get { return _messages.Values; }
        }
        public int Length
        {
            get { return _messages.Count; }
        }
        public T GetMessage(int id)
        {
            T message;
            // When the ID is absent, TryGetValue leaves message as default(T), which is null for
            // this class-constrained type; the callers in UruChatLog use the result directly.
            _messages.TryGetValue(id, out message);
            return message;
        }
    }

    class UruChatLog : ChatLog<UruChatMessage>
    {
        /// <summary>
        /// Colour that RestoreMessage resets to. The filename constructor sets it only after base
        /// loading has finished.
        /// </summary>
        Color _defaultColor = Color.Black;
        public UruChatLog()
        {
        }
        public UruChatLog(Color defaultColor)
        {
            _defaultColor = defaultColor;
        }
        public UruChatLog(string filename, Color defaultColor)
            : base(filename)
        {
            _defaultColor = defaultColor;
        }

        public void HighlightMessage(int id)
        {
            HighlightMessage(id, true);
        }
        /// <summary>
        /// Highlighting and silencing exclude each other, because each setter clears the other
        /// flag. Passing false here removes the highlight and still unsilences the message.
        /// </summary>
        public void HighlightMessage(int id, bool highlight)
        {
            GetMessage(id).Highlight = highlight;
            GetMessage(id).Silenced = false;
        }
        public void HighlightUser(string username)
        {
            HighlightUser(username, true);
        }
        public void HighlightUser(string username, bool highlight)
        {
            // string.Equals is ordinal and case-sensitive, so "Bob" does not match "bob".
            for (int i = 0; i < Length; i++)
            {
                if (GetMessage(i).Username.Equals(username))
                {
                    HighlightMessage(i, highlight);
                }
            }
        }
        public void SilenceMessage(int id)
        {
            SilenceMessage(id, true);
        }
        public void SilenceMessage(int id, bool silence)
        {
            GetMessage(id).Silenced = silence;
            GetMessage(id).Highlight = false;
        }
        public void ColorMessage(int id, Color color)
        {
            GetMessage(id).Color = color;
        }
        public void ColorUser(string username, Color color)
        {
            for (int i = 0; i < Length; i++)
            {
                if (GetMessage(i).Username.Equals(username))
                {
                    ColorMessage(i, color);
                }
            }
        }
        public void RestoreMessage(int id)
        {
            UruChatMessage message = GetMessage(id);
            message.Highlight = false;
            message.Silenced = false;
            // Unlike the other setters, this also resets the colour, and to the log's default
            // rather than to black.
            message.Color = _defaultColor;
        }
        public string ExportText()
        {
            UruChatMessage message;
            String result = "";
            for (int i = 0; i < Length; i++)
            {
                message = GetMessage(i);
                if (!message.Silenced)
                {
                    // Lines are joined with CRLF, and the message text is written without
                    // escaping.
                    result += message.ToString() + "\r\n";
                }
            }
            return result;
        }
        public string ExportHtml()
        {
            String result = "";
            foreach (UruChatMessage message in Messages)
            {
                if (!message.Silenced)
                {
                    if (message.Highlight)
                    {
                        result += "<b>";
                    }
                    // Black counts as no colour, so black messages get no font tag and take the
                    // page colour. The closing tag below tests the same condition, which keeps the
                    // tags balanced.
                    if (!message.Color.Equals(Color.Black))
                    {
                        // ToHtml gives a colour name such as "Red", or "#123456" for custom colours.
                        result += "<font color=\"" + ColorTranslator.ToHtml(message.Color) + "\">";
                    }
                    result += HtmlText(message.ToString());
                    if (!message.Color.Equals(Color.Black))
                    {
                        result += "</font>";
                    }
                    if (message.Highlight)
                    {
                        result += "</b>";
                    }
                    result += "<br />\r\n";
                }
            }
            return result;
        }
        public string ExportHtmlWithTables()
        {
            String result = "<html>\r\n<head>\r\n<title>Uru Chat Log</title>\r\n";
            result += "</head>\r\n<body>\r\n<table border=\"0\">\r\n";
            foreach (UruChatMessage message in Messages)
            {
                if (!message.Silenced)
                {
                    // Styles go on the row. For example, a highlighted red message gets the style
                    // "font-weight: bold; color: Red " with a trailing space.
                    result += "<tr style=\"";
                    if (message.Highlight)
                    {
                        result += "font-weight: bold; ";
                    }
                    if (!message.Color.Equals(Color.Black))
                    {
                        result += "color: " + ColorTranslator.ToHtml(message.Color) + " ";
                    }
                    result += "\">";
                    // Each of the three fields is encoded separately, so characters such as < or &
                    // in a message cannot break the table structure.
                    result += "<td>" + HtmlText(message.Timestamp) + "</td><td>" + HtmlText(message.Username) + "</td><td>" + HtmlText(message.Message) + "</td>";
                    result += "</tr>\r\n";
                }
            }
            result += "</table>\r\n</body>\r\n</html>";
            return result;
        }
        /// <summary>
        /// WebUtility.HtmlEncode turns &lt;, &gt;, &amp; and quote characters into entities.
        /// </summary>
        private static string HtmlText(string value)
        {
            return WebUtility.HtmlEncode(value);
        }
        public string ExportBBCode()
        {
            UruChatMessage message;
            String result = "";
            for (int i = 0; i < Length; i++)
            {
                message = GetMessage(i);
                if (!message.Silenced)
                {
                    if (message.Highlight)
                    {
                        result += "[b]";
                    }
                    if (!message.Color.Equals(Color.Black))
                    {
                        result += "[color=" + ColorTranslator.ToHtml(message.Color) + "]";
                    }
                    // The BBCode text is not escaped, and each line ends with a bare LF rather
                    // than the CRLF that ExportText uses.
                    result += message.ToString();
                    if (!message.Color.Equals(Color.Black))
                    {
                        result += "[/color]";
                    }
                    if (message.Highlight)
                    {
                        result += "[/b]";
                    }
                    result += "\n";
                }
            }
            return result;
        }
    }
}
