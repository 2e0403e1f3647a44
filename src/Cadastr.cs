/*
 * Looks up a cadastral number through the NSPD geoportal search API. It prints the geometry type,
 * the coordinate reference system name and the raw coordinates of the first match. Network, HTTP
 * and parsing failures, as well as a response lacking the expected fields, are printed as an error
 * line instead of being thrown.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelteVio
{
    public class Cadastr
    {
        public static async Task NspdCadastralNumberFinder(string cadastralNumber)
        {
            // The number is placed into the query string as given.
            string apiUrl = $"https://nspd.gov.ru/api/geoportal/v2/search/geoportal?thematicSearchId=1&query={cadastralNumber}";

            using (HttpClient client = new HttpClient())
            {
                try
                {
                    // Выполнение запроса
                    string response = await client.GetStringAsync(apiUrl);

                    // Парсинг JSON
                    JObject data = JObject.Parse(response);
                    // Only the first feature is used; a missing key or an empty features array
                    // makes this chain throw, which the catch reports.
                    JToken geometry = data["data"]["features"][0]["geometry"];
                    string polygonType = (string)geometry["type"];
                    JToken coordinates = geometry["coordinates"];
                    string crsName = (string)geometry["crs"]["properties"]["name"];

                    // Вывод данных
                    Console.WriteLine("Polygon Type: " + polygonType);
                    Console.WriteLine("CRS: " + crsName);
                    Console.WriteLine("Coordinates:");
                    // ToString prints the nested coordinate arrays as indented JSON.
                    Console.WriteLine(coordinates.ToString());
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + ex.Message);
                }
            }
        }
    }
}
