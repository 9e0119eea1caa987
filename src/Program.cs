/*
 * Reads the first argument as a log file path and loads it into an UruChatLog, then treats the
 * remaining arguments as a stream of commands, each taking zero, one or two values after it. The
 * helpers fetch those values by index and throw ArgumentException for a missing or bad one, which
 * Main turns into one line on standard error and exit code 1. Export commands write to standard
 * output, so several exports in one run appear back to back.
 */
using System;
using System.Drawing;

namespace UruLogEditor
{
    /// <summary>
    /// Command-line start: UruLogEditor LOGFILE [COMMAND]... loads the log, then runs the commands
    /// in the order given. A mistake ends the run with one line on standard error and exit code 1.
    /// </summary>
    static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: UruLogEditor LOGFILE [COMMAND]...");
                return 1;
            }
            UruChatLog log;
            try
            {
                // Any exception from loading, such as a missing file, is reported with the path
                // before any command runs.
                log = new UruChatLog(args[0], Color.Black);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("cannot read " + args[0] + ": " + e.Message);
                return 1;
            }
            try
            {
                // i always points at the next unread argument, and each case moves it past the
                // values it takes: for "color 2 Red", i goes from 1 to 4, with the command at 1,
                // the ID at 2 and the colour at 3.
                int i = 1;
                while (i < args.Length)
                {
                    string command = args[i++];
                    switch (command)
                    {
                        case "highlight":
                            log.HighlightMessage(MessageId(log, args, i++));
                            break;
                        case "unhighlight":
                            log.HighlightMessage(MessageId(log, args, i++), false);
                            break;
                        case "highlight-user":
                            log.HighlightUser(Argument(args, i++));
                            break;
                        case "unhighlight-user":
                            log.HighlightUser(Argument(args, i++), false);
                            break;
                        case "silence":
                            log.SilenceMessage(MessageId(log, args, i++));
                            break;
                        case "unsilence":
                            log.SilenceMessage(MessageId(log, args, i++), false);
                            break;
                        case "color":
                            // C# evaluates arguments left to right, so the ID is read before the
                            // colour, matching the order "color ID COLOUR".
                            log.ColorMessage(MessageId(log, args, i++), ColorArgument(args, i++));
                            break;
                        case "color-user":
                            log.ColorUser(Argument(args, i++), ColorArgument(args, i++));
                            break;
                        case "restore":
                            log.RestoreMessage(MessageId(log, args, i++));
                            break;
                        case "text":
                            Console.Write(log.ExportText());
                            break;
                        case "html":
                            Console.Write(log.ExportHtml());
                            break;
                        case "tables":
                            Console.Write(log.ExportHtmlWithTables());
                            break;
                        case "bbcode":
                            Console.Write(log.ExportBBCode());
                            break;
                        default:
                            throw new ArgumentException("unknown command: " + command);
                    }
                }
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }
        private static string Argument(string[] args, int index)
        {
            // index is at least 1 here, so args[index - 1] is the word before the missing value,
            // e.g. "highlight" when it is the last argument.
            if (index >= args.Length)
            {
                throw new ArgumentException("missing argument after " + args[index - 1]);
            }
            return args[index];
        }
        /// <summary>
        /// The ID must be a number that names a message, as the log's methods expect.
        /// </summary>
        private static int MessageId(UruChatLog log, string[] args, int index)
        {
            int id;
            // A non-number and an ID the log does not know give the same message, and the
            // short-circuit asks GetMessage only about a parsed number; args[index] is safe here
            // because Argument already checked the index.
            if (!int.TryParse(Argument(args, index), out id) || log.GetMessage(id) == null)
            {
                throw new ArgumentException("no message with ID " + args[index]);
            }
            return id;
        }
        private static Color ColorArgument(string[] args, int index)
        {
            // FromName does not fail on an unknown name but returns a colour whose IsKnownColor is
            // false, so that flag is the check, and a hex value like "#123456" is rejected.
            Color color = Color.FromName(Argument(args, index));
            if (!color.IsKnownColor)
            {
                throw new ArgumentException("unknown colour: " + args[index]);
            }
            return color;
        }
    }
}
