/*
 * Checks the command line end to end: each test writes a small log to a temporary file, runs
 * Program.Main with the console streams redirected, and compares the exit code and both streams
 * against one expected string. One test drives UruChatLog directly, because the command line
 * accepts only named colours.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace UruLogEditor.Tests
{
    /// <summary>
    /// Runs Program.Main on a log file written by each test. The tests swap Console.Out and
    /// Console.Error, so they stay in this one class, which xunit does not run in parallel.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Five lines with IDs 0 to 4 by position: a status line, two player lines with characters
        /// HTML must escape, an empty line, and a line without a timestamp.
        /// </summary>
        private const string Log = "(1/2 3:04) Hi\n(1/2 3:05) Al: a<b&c\n(1/2 3:06) B&o: e\n\nAl: d\n";

        /// <summary>
        /// In the expected text export, lines end with "\r\n", while BBCode keeps "\n"; cases that
        /// print the log unchanged show that undoing an edit restores the line, and "silence 2
        /// highlight 2" shows that highlighting brings a silenced line back.
        /// </summary>
        [Theory]
        [InlineData("text", "(1/2 3:04) Hi\r\n(1/2 3:05) Al: a<b&c\r\n(1/2 3:06) B&o: e\r\n\r\nAl: d\r\n")]
        [InlineData("bbcode", "(1/2 3:04) Hi\n(1/2 3:05) Al: a<b&c\n(1/2 3:06) B&o: e\n\nAl: d\n")]
        [InlineData("highlight 2 bbcode", "(1/2 3:04) Hi\n(1/2 3:05) Al: a<b&c\n[b](1/2 3:06) B&o: e[/b]\n\nAl: d\n")]
        [InlineData("highlight 2 unhighlight 2 bbcode", "(1/2 3:04) Hi\n(1/2 3:05) Al: a<b&c\n(1/2 3:06) B&o: e\n\nAl: d\n")]
        [InlineData("highlight-user Al bbcode", "(1/2 3:04) Hi\n[b](1/2 3:05) Al: a<b&c[/b]\n(1/2 3:06) B&o: e\n\n[b]Al: d[/b]\n")]
        [InlineData("highlight-user Al unhighlight-user Al bbcode", "(1/2 3:04) Hi\n(1/2 3:05) Al: a<b&c\n(1/2 3:06) B&o: e\n\nAl: d\n")]
        [InlineData("silence 2 bbcode", "(1/2 3:04) Hi\n(1/2 3:05) Al: a<b&c\n\nAl: d\n")]
        [InlineData("silence 2 unsilence 2 bbcode", "(1/2 3:04) Hi\n(1/2 3:05) Al: a<b&c\n(1/2 3:06) B&o: e\n\nAl: d\n")]
        [InlineData("color 2 Red bbcode", "(1/2 3:04) Hi\n(1/2 3:05) Al: a<b&c\n[color=Red](1/2 3:06) B&o: e[/color]\n\nAl: d\n")]
        [InlineData("color-user Al Blue bbcode", "(1/2 3:04) Hi\n[color=Blue](1/2 3:05) Al: a<b&c[/color]\n(1/2 3:06) B&o: e\n\n[color=Blue]Al: d[/color]\n")]
        [InlineData("color 2 Red silence 2 restore 2 bbcode", "(1/2 3:04) Hi\n(1/2 3:05) Al: a<b&c\n(1/2 3:06) B&o: e\n\nAl: d\n")]
        [InlineData("silence 2 highlight 2 bbcode", "(1/2 3:04) Hi\n(1/2 3:05) Al: a<b&c\n[b](1/2 3:06) B&o: e[/b]\n\nAl: d\n")]
        [InlineData("highlight 2 silence 2 unsilence 2 bbcode", "(1/2 3:04) Hi\n(1/2 3:05) Al: a<b&c\n(1/2 3:06) B&o: e\n\nAl: d\n")]
        [InlineData("highlight 1 color 1 Red silence 4 html", "(1/2 3:04) Hi<br />\r\n<b><font color=\"Red\">(1/2 3:05) Al: a&lt;b&amp;c</font></b><br />\r\n(1/2 3:06) B&amp;o: e<br />\r\n<br />\r\n")]
        [InlineData("highlight 1 color 2 Red silence 3 silence 4 tables", "<html>\r\n<head>\r\n<title>Uru Chat Log</title>\r\n</head>\r\n<body>\r\n<table border=\"0\">\r\n"
            + "<tr style=\"\"><td>1/2 3:04</td><td></td><td>Hi</td></tr>\r\n<tr style=\"font-weight: bold; \"><td>1/2 3:05</td><td>Al</td><td>a&lt;b&amp;c</td></tr>\r\n"
            + "<tr style=\"color: Red \"><td>1/2 3:06</td><td>B&amp;o</td><td>e</td></tr>\r\n</table>\r\n</body>\r\n</html>")]
        public void CommandsEditAndExportTheLog(string commands, string expected)
        {
            // "0|" and the trailing "|" require exit code 0 and an empty standard error.
            Assert.Equal("0|" + expected + "|", Run(Log, commands));
        }

        [Fact]
        public void EmptyLogPrintsNothing()
        {
            // An empty file gives empty output from all three exports, so the HTML export adds
            // nothing when there are no lines.
            Assert.Equal("0||", Run("", "text html bbcode"));
        }

        [Fact]
        public void CustomColoursAreExportedAsHex()
        {
            // The file is deleted right after the constructor, so the test relies on the log
            // having been read in full there.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "Al: d");
            UruChatLog log = new UruChatLog(path, Color.Black);
            File.Delete(path);
            // FromArgb builds a colour with no name, which the "color" command could not express;
            // 0x12, 0x34, 0x56 must come out as "#123456" in all three formats.
            log.ColorMessage(0, Color.FromArgb(0x12, 0x34, 0x56));
            Assert.Contains("<font color=\"#123456\">", log.ExportHtml());
            Assert.Contains("color: #123456 ", log.ExportHtmlWithTables());
            Assert.Contains("[color=#123456]", log.ExportBBCode());
        }

        [Theory]
        [InlineData("bogus", "unknown command: bogus")]
        [InlineData("highlight", "missing argument after highlight")]
        [InlineData("silence x", "no message with ID x")]
        [InlineData("restore 5", "no message with ID 5")]
        [InlineData("color 1 Nope", "unknown colour: Nope")]
        public void MistakesEndTheRunWithOneLine(string commands, string expected)
        {
            // The empty middle field shows nothing reached standard output, and the "\n" ends the
            // single, normalised error line.
            Assert.Equal("1||" + expected + "\n", Run(Log, commands));
        }

        [Fact]
        public void MissingArgumentsOrLogFileEndTheRun()
        {
            Assert.Equal("1||usage: UruLogEditor LOGFILE [COMMAND]...\n", RunProgram());
            // Only the prefix is checked, because the rest is the exception's own message.
            Assert.StartsWith("1||cannot read missing.log: ", RunProgram("missing.log"));
        }

        private static string Run(string log, string commands)
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, log);
                // Splitting on spaces turns "path highlight 2 bbcode" into the argument array Main
                // would get from a shell.
                return RunProgram((path + " " + commands).Split(' '));
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Returns the exit code, standard output and standard error of one run, split by "|".
        /// </summary>
        private static string RunProgram(params string[] args)
        {
            // The original writers are kept so that finally can restore them even when Main
            // throws, leaving the console usable for later tests.
            TextWriter output = Console.Out;
            TextWriter error = Console.Error;
            StringWriter capturedOutput = new StringWriter();
            StringWriter capturedError = new StringWriter();
            Console.SetOut(capturedOutput);
            Console.SetError(capturedError);
            try
            {
                int code = Program.Main(args);
                // Only standard error is normalised to "\n"; standard output is compared as
                // written.
                return code + "|" + capturedOutput + "|" + capturedError.ToString().Replace(Environment.NewLine, "\n");
            }
            finally
            {
                Console.SetOut(output);
                Console.SetError(error);
            }
        }
    }
}
