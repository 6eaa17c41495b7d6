/*
 * Converts polygon shapes from JSON files into Qt PolygonCollider text blocks. Each line of
 * qt_input.txt gives a JSON file path, an image width and height, and an optional "s" flag marking
 * the body static. For each listed file, the fixtures of the first body are read and their points
 * are divided by width and height. The resulting blocks collect in one StringBuilder, which is
 * written to qt_output.json only after every line has converted without error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace ConsoleApplication2
{
    /// <summary>
    /// One fixture as deserialized from JSON; Main reads only its shape.
    /// </summary>
    public class Tri
    {
        public int density { get; set; }

        public int friction { get; set; }

        public int bounce { get; set; }

        public Filter filter { get; set; }

        /// <summary>
        /// Coordinates as flat alternating x and y values, so [10, 20, 30, 40] is two points.
        /// </summary>
        public double[] shape { get; set; }
    }

    public class Filter
    {
        public int categoryBits { get; set; }

        public int maskBits { get; set; }
    }

    class Program
    {
        static void Main(string[] args)
        {
            string input;
            try
            {
                string inputLocation = "qt_input.txt"; //Also fine to use absolute path
                using (StreamReader reader = new StreamReader(inputLocation))
                    input = reader.ReadToEnd();
            }
            catch (Exception e)
            {
                Console.WriteLine("Error while reading qt_input.txt: " + e.Message);
                return;
            }

            StringBuilder sb = new StringBuilder();
            int succesCounter = 0;

            //Параметры файлов находятся в началах строк
            foreach (var line in input.TrimEnd().Split('\n'))
            {
                // Declared outside the try so the catch can name the file that failed.
                string filename = "";
                try
                {
                    var inputLine = line.Split(' ');
                    filename = inputLine[0];

                    sb.Append(inputLine[0] + "\n\n"); //имя файла

                    int width = Int32.Parse(inputLine[1]); //Ширина изображения
                    int height = Int32.Parse(inputLine[2]); //Высота изображения
                    // The flag is the last field, so removing the carriage return left by
                    // splitting CRLF text on '\n' is what lets "s" compare equal.
                    bool isStatic = inputLine.Length > 3 ? (inputLine[3].Replace("\r", "").ToLower() == "s") : false; //Флаг статики - если меняем

                    using StreamReader f = new StreamReader(inputLine[0]);
                    string json = f.ReadToEnd();
                    Dictionary<string, Tri[]> bodies = JsonConvert.DeserializeObject<Dictionary<string, Tri[]>>(json);
                    // Only the first body is converted; First throws if the dictionary is empty.
                    Tri[] fixtures = bodies.First().Value;

                    foreach (Tri element in fixtures)
                    {
                        string staticString = isStatic ? "bodyType: Body.Static;" : "";

                        sb.Append("PolygonCollider{ \n" + staticString + "\nvertices: [\n"); //Начало

                        // The i + 1 bound drops an odd trailing value. With width 100 and height
                        // 60, the pair 50, 30 becomes Qt.point(0.5*width, 0.5*height).
                        for (int i = 0; i + 1 < element.shape.Length; i += 2)
                        {
                            // ToString uses the current culture, which may write a decimal comma,
                            // so commas are turned into points.
                            string x = (element.shape[i] / width).ToString().Replace(',', '.');
                            string y = (element.shape[i + 1] / height).ToString().Replace(',', '.');
                            sb.Append(string.Format("Qt.point({0}*width, {1}*height),\n", x, y)); //пишем записи
                        }
                        if (element.shape.Length > 0)
                        {
                            // Drops the newline after the last point so the closing bracket
                            // follows directly.
                            sb.Remove(sb.Length - 1, 1); //убираем последний символ - перевод строки
                        }
                        sb.Append("\n]\n}\n");
                    }
                    Console.WriteLine(inputLine[0] + ": Converted successfully.");
                    sb.Append("\n\n");
                    succesCounter++;
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error while reading " + filename + ": " + e.Message);
                    // Returning here aborts the whole run, so no output file is written.
                    return;
                }
            }
            

            try
            {
                StreamWriter sw = new StreamWriter("qt_output.json");
                sw.Write(sb.ToString());
                sw.Close();

                Console.WriteLine(@"Done! (parsed " + succesCounter + " files)");
            }
            catch (Exception e)
            {
                Console.WriteLine("Error while writing result into qt_output.json: " + e.Message);
                return;
            }
        }
    }
}
