/*
 * Runs the converter end to end: each test writes input files into a temporary folder, runs the
 * program's entry point with that folder as the current directory, then checks qt_output.json and
 * the console text. Each line of qt_input.txt names a shape file, a width, a height and an
 * optional s, and the expected point coordinates are those values divided by the width and height.
 */
using System;
using System.IO;
using Xunit;

namespace ConsoleApplication2.Tests
{
    // One class, so that no two tests change the current directory at the same time.
    public class ProgramTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets an empty folder of its
        /// own.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        // Runs the program's own Main in the test's folder and returns what it printed.
        private string Run()
        {
            string oldFolder = Directory.GetCurrentDirectory();
            TextWriter oldOut = Console.Out;
            var console = new StringWriter();
            try
            {
                Directory.SetCurrentDirectory(folder);
                Console.SetOut(console);
                // Main is called through reflection with an empty argument array and reads
                // qt_input.txt from the current directory.
                typeof(Tri).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                // Restored in finally, so a Main that throws still leaves the console and
                // directory as they were for later tests.
                Console.SetOut(oldOut);
                Directory.SetCurrentDirectory(oldFolder);
            }
            return console.ToString();
        }

        private void Write(string name, string text) => File.WriteAllText(Path.Combine(folder, name), text);

        [Fact]
        public void ConvertsEveryListedFileIntoQtOutput()
        {
            Write("a.json", @"{""first"": [
                {""density"": 2, ""friction"": 0, ""bounce"": 0, ""filter"": {""categoryBits"": 1, ""maskBits"": 65535}, ""shape"": [50, 25, 100, 50]},
                {""density"": 1, ""friction"": 1, ""bounce"": 0, ""filter"": {""categoryBits"": 2, ""maskBits"": 1}, ""shape"": [20, 10, 40]}],
                ""second"": [{""shape"": [1, 2]}]}");
            Write("b.json", @"{""only"": [{""shape"": [0, 20, 5, 40]}]}");
            // The trailing s makes a.json's colliders static; b.json has no s, so its bodyType
            // line comes out blank.
            Write("qt_input.txt", "a.json 200 100 s\r\nb.json 10 40\r\n");

            string console = Run();

            // Each point is x/width and y/height: with 200 and 100, the values 50 and 25 give
            // 0.25. The odd trailing 40 is dropped, and "second" produces no collider.
            Assert.Equal(
                "a.json\n\n" +
                "PolygonCollider{ \nbodyType: Body.Static;\nvertices: [\n" +
                "Qt.point(0.25*width, 0.25*height),\nQt.point(0.5*width, 0.5*height),\n]\n}\n" +
                "PolygonCollider{ \nbodyType: Body.Static;\nvertices: [\n" +
                "Qt.point(0.1*width, 0.1*height),\n]\n}\n\n\n" +
                "b.json\n\n" +
                "PolygonCollider{ \n\nvertices: [\n" +
                "Qt.point(0*width, 0.5*height),\nQt.point(0.5*width, 1*height),\n]\n}\n\n\n",
                File.ReadAllText(Path.Combine(folder, "qt_output.json")));
            Assert.Contains("a.json: Converted successfully.", console);
            Assert.Contains("b.json: Converted successfully.", console);
            Assert.Contains("Done! (parsed 2 files)", console);
        }

        [Fact]
        public void MissingShapeFileStopsTheRunAndWritesNothing()
        {
            Write("qt_input.txt", "missing.json 10 10\n");

            Assert.Contains("Error while reading missing.json: ", Run());
            // A failed read stops the run before any output file is created.
            Assert.False(File.Exists(Path.Combine(folder, "qt_output.json")));
        }

        [Fact]
        public void MissingInputFileIsReported()
        {
            Assert.Contains("Error while reading qt_input.txt: ", Run());
        }
    }
}
