/*
 * Turns a survey point's code and attribute into a prefixed command string and then carries it out
 * in a CAD session. TopoLib splits the text into tokens and chooses between line handling and
 * block handling. Lines and blocks are looked up in line.txt or block.txt under folderPath, where
 * FindBestMatch scores every entry against the tokens. office writes the result back into
 * mainForm.Code and dispatches on its first two letters to the acadInstance calls. The
 * previousElements field carries the last "line new" token array from one call to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TelteVio;
using System.Windows.Forms;
using TelteVio.AutoCAD;

namespace TelteVio
{
    public partial class Survey
    {
        public string TopoLib(string code, string atr)
        {
            // Null code or atr concatenates as empty text. After spaces become underscores, code
            // "Line New" with atr "Fence" becomes ["line","new","fence"]. An empty atr leaves a
            // trailing empty token, so "line" alone gives ["line",""].
            string concatenatedString = (code + " " + atr).ToLower();
            string modifiedString = concatenatedString.Replace(" ", "_");
            string[] elements = modifiedString.Split('_');
            // The unshifted copy is what gets stored in previousElements, because elements may be
            // replaced by a shorter array below.
            string[] originalElements = (string[])elements.Clone();
        
            if (elements[0] == "линия" || elements[0] == "line")
            {
                if (elements.Length > 1 && elements[1] != null && elements[1] != "")
                {
                    if (elements[1] == "новая" || elements[1] == "new")
                    {
                        if (elements.Length > 2 && !string.IsNullOrEmpty(elements[2]))
                        {
                            // When the same "line new X" input arrives twice in a row, the "new"
                            // token is dropped. For example, ["line","new","fence"] becomes
                            // ["line","fence"]. This turns the repeat into a plain line code for
                            // the branches below.
                            if (previousElements != null && previousElements.Length > 0)
                            {
                                if (AreArraysEqual(elements, previousElements))
                                {
                                    string[] shiftedElements = RemoveElementAndShift(elements, 1);
                                    elements = shiftedElements;
                                }
                            }
                            
                            // This is updated only when a third token is present. Inputs such as
                            // "line new" with nothing after it leave the stored array unchanged.
                            previousElements = originalElements;
                        }
                    }
                    // A lookup happens on an explicit "new", or when none of topoMlineRef,
                    // topolineRef and topolineRef3d is set.
                    if (elements[1] == "новая" || elements[1] == "new" || (topoMlineRef == null && topolineRef == null && topolineRef3d == null))
                    {
                        // "line new" or "line closed" with an empty third token yields
                        // LNContinuous. "line fence" yields a line.txt lookup.
                        if ((elements.Length > 2 && elements[2] != null && elements[2] != "")
                            || (elements[1] != "новая" && elements[1] != "new" && elements[1] != "замкнуть" && elements[1] != "closed"))
                        {
                            return ProcessLineFile(elements);
                        }
                        else
                        {
                            return "LNContinuous";
                        }
                    }
                    else if (elements[1] == "замкнуть" || elements[1] == "closed")
                    {
                        // Reached only while a line reference is set; "closed" then yields LC. Any
                        // other second token, including a repeated "line new X" after the shift,
                        // yields LA.
                        return "LC";
                    }
                    else
                    {
                        return "LA";
                    }
                }
                else
                {
                    // With no second token, LA is returned when a line reference exists, and
                    // LNContinuous otherwise.
                    if(topoMlineRef != null || topolineRef != null || topolineRef3d != null)
                    {
                        return "LA";
                    }
                    return "LNContinuous";
                }
            }
            else
            {
                // Any first token other than the two line keywords sends all tokens, including
                // that first one, to the block lookup.
                return ProcessBlockFile(elements);
            }
        }

        /// <summary>
        /// Compares ordinally and case-sensitively, element by element. Arrays of different lengths
        /// are never equal.
        /// </summary>
        private bool AreArraysEqual(string[] arr1, string[] arr2)
        {
            if (arr1.Length != arr2.Length)
                return false;
            
            for (int i = 0; i < arr1.Length; i++)
            {
                if (arr1[i] != arr2[i])
                    return false;
            }
            return true;
        }
        
        /// <summary>
        /// An out-of-range index returns the same array instance. Otherwise a new array one shorter
        /// is built, so removing index 1 from [a,b,c] gives [a,c].
        /// </summary>
        private string[] RemoveElementAndShift(string[] array, int indexToRemove)
        {
            if (indexToRemove < 0 || indexToRemove >= array.Length)
                return array;

            string[] result = new string[array.Length - 1];
            int resultIndex = 0;

            for (int i = 0; i < array.Length; i++)
            {
                if (i != indexToRemove)
                {
                    result[resultIndex] = array[i];
                    resultIndex++;
                }
            }

            return result;
        }

        /// <summary>
        /// The file is read again on every call. Each line becomes one candidate split on '_', and
        /// the winner's tokens are rejoined after "BL".
        /// </summary>
        private string ProcessBlockFile(string[] elements)
        {
            string filePath = Path.Combine(folderPath, "block.txt");

            try
            {
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException("Файл block.txt не найден.", filePath);
                }

                string[] lines = File.ReadAllLines(filePath);
                List<string[]> parsedLines = lines.Select(line => line.Split('_')).ToList();
                string[] finalArray = FindBestMatch(elements, parsedLines);

                return "BL" + string.Join("_", finalArray);
            }
            catch (FileNotFoundException ex)
            {
                Console.WriteLine("Ошибка: " + ex.Message);
                // An empty string tells office to do nothing.
                return string.Empty;
            }
        }

        /// <summary>
        /// Strips the "line" token, and "new" if present, before matching, so only the descriptive
        /// tokens are scored.
        /// </summary>
        private string ProcessLineFile(string[] elements)
        {
            string filePath = Path.Combine(folderPath, "line.txt");

            try
            {
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException("Файл line.txt не найден.", filePath);
                }

                string[] lines = File.ReadAllLines(filePath);
                List<string[]> parsedLines = lines.Select(line => line.Split('_')).ToList();
                
                Console.WriteLine(elements[1]);
                if (elements[1] == "новая" || elements[1] == "new")
                {
                    elements = elements.Skip(2).ToArray();
                }
                else
                {
                    elements = elements.Skip(1).ToArray();
                }
                
                string[] finalArray = FindBestMatch(elements, parsedLines);

                // An entry whose first token is "m" names a multiline. For example, "m_fence_2"
                // becomes "MNfence_2"; every other entry gets the "LN" prefix.
                if(finalArray != null && finalArray.Length > 0 && finalArray[0] == "m")
                {
                    return "MN" + string.Join("_", finalArray.Skip(1).ToArray());
                }
                
                return "LN" + string.Join("_", finalArray);
            }
            catch (FileNotFoundException ex)
            {
                Console.WriteLine("Ошибка: " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// For each candidate, every input token claims the first not-yet-claimed entry token that
        /// passes one of three tests. The tests are a case-insensitive exact match, a shared
        /// substring of at least three characters, or equal integers. Because entry tokens are
        /// scanned left to right, a substring hit on an earlier token wins over an exact hit
        /// further right.
        /// </summary>
        private string[] FindBestMatch(string[] elements, List<string[]> parsedLines)
        {
            List<(string[] Line, int MatchCount, int MatchPositionScore, int MatchLengthScore)> scores = new List<(string[], int, int, int)>();

            foreach (var parsedLine in parsedLines)
            {
                int matchCount = 0;
                int matchPositionScore = 0;
                int matchLengthScore = 0;
                // Tracks claimed positions so one entry token cannot be counted for two input
                // tokens.
                HashSet<int> matchedIndices = new HashSet<int>();

                foreach (var element in elements)
                {
                    for (int i = 0; i < parsedLine.Length; i++)
                    {
                        if (matchedIndices.Contains(i))
                            continue;

                        string lineElement = parsedLine[i];

                        if (element.ToLower() == lineElement.ToLower())
                        {
                            matchCount++;
                            matchPositionScore += 0;
                            matchLengthScore += element.Length;
                            matchedIndices.Add(i);
                            Console.WriteLine("Точное совпадение: " + element + " == " + lineElement);
                            break;
                        }
                        else if (element.Length >= 3 && lineElement.Length >= 3 && HasCommonSubstring(element.ToLower(), lineElement.ToLower(), 3, out int position, out int length))
                        {
                            matchCount++;
                            // For a substring hit, position is where the shared part starts inside
                            // the entry token, and length is how long it is. Exact and numeric
                            // hits add position 0.
                            matchPositionScore += position;
                            matchLengthScore += length;
                            matchedIndices.Add(i);
                            Console.WriteLine($"Совпадение подстроки: {element} и {lineElement}, Позиция: {position}, Длина: {length}");
                            break;
                        }
                        else if (int.TryParse(element, out int num1) && int.TryParse(lineElement, out int num2) && num1 == num2)
                        {
                            matchCount++;
                            matchPositionScore += 0;
                            matchLengthScore += element.Length;
                            matchedIndices.Add(i);
                            Console.WriteLine("Совпадение чисел: " + element + " == " + lineElement);
                            break;
                        }
                    }
                }

                scores.Add((parsedLine, matchCount, matchPositionScore, matchLengthScore));
            }

            // Ranks by more matches first, then by a lower position sum, then by a longer total
            // matched length. List.Sort is not stable, so fully tied entries have no defined
            // order.
            scores.Sort((a, b) =>
            {
                int result = b.MatchCount.CompareTo(a.MatchCount);
                if (result == 0)
                {
                    result = a.MatchPositionScore.CompareTo(b.MatchPositionScore);
                }
                if (result == 0)
                {
                    result = b.MatchLengthScore.CompareTo(a.MatchLengthScore);
                }
                return result;
            });

            Console.WriteLine("Сортируемый список:");

            // An empty file leaves no scores, and First then throws InvalidOperationException.
            // That exception is not caught by the FileNotFoundException handlers.
            var (FinalArray, _, _, _) = scores.First();
            return FinalArray;
        }

        /// <summary>
        /// Tries every substring of str1 of at least minLength characters and finds its first
        /// occurrence in str2. It keeps the earliest occurrence, taking the longer substring on a
        /// tie. For "fence" against "chainfence", "fen", "fenc" and "fence" all start at 5, so the
        /// result is position 5, length 5.
        /// </summary>
        private bool HasCommonSubstring(string str1, string str2, int minLength, out int matchPosition, out int matchLength)
        {
            matchPosition = int.MaxValue;
            matchLength = 0;

            for (int i = 0; i <= str1.Length - minLength; i++)
            {
                for (int length = minLength; length <= str1.Length - i; length++)
                {
                    string substring = str1.Substring(i, length);
                    int index = str2.IndexOf(substring);
                    if (index != -1 && length >= minLength)
                    {
                        if (index < matchPosition || (index == matchPosition && length > matchLength))
                        {
                            matchPosition = index;
                            matchLength = length;
                        }
                    }
                }
            }

            // matchPosition stays int.MaxValue when nothing matched; callers read it only after a
            // true result.
            return matchLength > 0;
        }
        
        /// <summary>
        /// Returns the 3D point at the given distance from startpoint, heading toward endpoint.
        /// Start (0,0,0), end (3,4,0) and distance 10 give length 5, direction (0.6,0.8,0) and
        /// result (6,8,0). A negative distance goes the other way, and coincident points give 0/0
        /// and therefore NaN coordinates.
        /// </summary>
        private double[] long_point(double[] startpoint, double[] endpoint, double distance)
        {
            double dx = endpoint[0] - startpoint[0];
            double dy = endpoint[1] - startpoint[1];
            double dz = endpoint[2] - startpoint[2];

            double length = Math.Sqrt(dx * dx + dy * dy + dz * dz);
            dx /= length;
            dy /= length;
            dz /= length;

            double newX = startpoint[0] + dx * distance;
            double newY = startpoint[1] + dy * distance;
            double newZ = startpoint[2] + dz * distance;

            double[] result = { newX, newY, newZ };

            return result;
        }
        
        /// <summary>
        /// Returns null after showing an error box when no CAD connection exists, so callers must
        /// handle null.
        /// </summary>
        public async Task<double[]> get_point()
        {
            if(acadInstance != null && acadInstance.IsConnected) 
            {
                double[] point = await _autocadService.GetPointAsync("Укажите точку:", 60000);
                return point;
            }
            else
            {
                MessageBox.Show("Сначала подключите CAD-систему и чертёж на вкладке Связь.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        public async Task acadtheme(bool isWhite)
        {
            try
            {
                await _autocadService.SetThemeAsync(isWhite);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка смены темы: " + ex.Message);
            }
        }

        public async Task office()
        {
            Console.WriteLine(mainForm.Code);
            Console.WriteLine(mainForm.Atribute);
            // mainForm.Code is overwritten with the command string, so the user's original code is
            // gone after this call.
            mainForm.Code = TopoLib(mainForm.Code, mainForm.Atribute);
            if (!string.IsNullOrEmpty(mainForm.Code) && mainForm.Code.Length >= 2)
            {
                Console.WriteLine(mainForm.Code.Substring(2));
            }
            
            await Task.Run(() =>
            {
                if (!string.IsNullOrEmpty(mainForm.Code))
                {
                    // Every non-empty result from TopoLib has at least two characters, so this
                    // substring is in range. LC and LA match no branch and cause no action.
                    string code = mainForm.Code.Substring(0, 2);
                    
                    // The text after "BL" is the matched block.txt entry, used as both the layer
                    // name and the inserted name. The layer is then reset to layer 0.
                    if (code == "BL")
                    {
                        acadInstance.SetActiveLayer(mainForm.Code.Substring(2));
                        acadInstance.insert_command(mainForm.Code.Substring(2));
                        acadInstance.return_layer0();
                    }
                    
                    // LNContinuous also lands here and uses "Continuous" as both layer and
                    // linetype. Layer and linetype are reset after the polyline command.
                    if (code == "LN")
                    {
                        acadInstance.SetActiveLayer(mainForm.Code.Substring(2));
                        acadInstance.SetActiveLinetype(mainForm.Code.Substring(2));
                        acadInstance.createPoliline_command();
                        acadInstance.return_layer0();
                        acadInstance.return_linetype0();
                    }
                    
                    // The text after "MN" names both the layer and the multiline, and the layer is
                    // reset afterwards.
                    if (code == "MN")
                    {
                        acadInstance.SetActiveLayer(mainForm.Code.Substring(2));
                        acadInstance.CreateMultiline_command(mainForm.Code.Substring(2));
                        acadInstance.return_layer0();
                    }
                }
            });
        }
    }
}
