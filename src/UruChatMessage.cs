using System.Drawing;
using System.Text.RegularExpressions;

namespace UruLogEditor
{
    /// <summary>
    /// One line of the game's chat log: "(12/13 18:36:02) Alice: hello" for what a player said,
    /// "(12/13 18:35:57) Chat log started" for a status line.
    /// </summary>
    class UruChatMessage : ChatMessage
    {
        /// <summary>
        /// An optional "(time) " prefix, an optional "Name: " before the first ": ", then the text.
        /// A part that is missing matches as "", so no field is ever null, not even for an empty line.
        /// </summary>
        private static readonly Regex _format = new Regex(@"^(?:\((?<time>[^)]+)\) )?(?:(?<name>.+?): )?(?<text>.*)$");
        public bool Highlight { get; set; }
        public bool Silenced { get; set; }
        public Color Color { get; set; } = Color.Black;
        public string Timestamp { get; private set; }
        public string Username { get; private set; }
        public string Message { get; private set; }
        public override void LoadFromString(string line)
        {
            Match match = _format.Match(line);
            Timestamp = match.Groups["time"].Value;
            Username = match.Groups["name"].Value;
            Message = match.Groups["text"].Value;
        }
        /// <summary>
        /// Gives the line back as it was read.
        /// </summary>
        public override string ToString()
        {
            string result = "";
            if (Timestamp.Length > 0)
            {
                result += "(" + Timestamp + ") ";
            }
            if (Username.Length > 0)
            {
                result += Username + ": ";
            }
            return result + Message;
        }
    }
}
