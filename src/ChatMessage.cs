namespace UruLogEditor
{
    /// <summary>
    /// One line of a chat log. ChatLog sets the ID and hands each line read to LoadFromString;
    /// each subclass reads its own format.
    /// </summary>
    abstract class ChatMessage
    {
        public int ID { get; set; }
        public abstract void LoadFromString(string line);
    }
}
