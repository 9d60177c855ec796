using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;

namespace EVLATO.LANRIDORCloud
{
    /// <summary>
    /// Fetches cloud spreadsheet books and keeps them by id. A book is one JSON object with a property
    /// per sheet, each an array of rows, a row an object keyed by column name.
    /// </summary>
    public static class LANRIDORCloud
    {
        /// <summary>
        /// The address of a book; {0} is the book id.
        /// </summary>
        static public string bookUrlFormat = "https://YOUR_CLOUD_ADDRESS/{0}.json";

        static private Dictionary<string, JObject> books = null;

        static public void Init()
        {
            books = new Dictionary<string, JObject>();
        }

        static public void Uninit()
        {
            books = null;
        }

        /// <summary>
        /// The callback comes later on the caller's SynchronizationContext: (id, true) when the book
        /// was read, (id, false) when the download or its parse failed.
        /// </summary>
        static public void FetchBook(string id, Action<string, bool> callback)
        {
            var client = new WebClient();
            client.DownloadStringCompleted += (sender, e) =>
            {
                client.Dispose();
                bool success = false;
                if (e.Error == null)
                {
                    try
                    {
                        books[id] = JObject.Parse(e.Result);
                        success = true;
                    }
                    catch (JsonReaderException ex)
                    {
                        UnityEngine.Debug.LogError("Книга \"" + id + "\" не прочитана: " + ex.Message);
                    }
                }
                callback(id, success);
            };
            client.DownloadStringAsync(new Uri(string.Format(bookUrlFormat, id)));
        }

        static public bool HasSheet(string id, string sheet)
        {
            return books.ContainsKey(id) && books[id][sheet] != null;
        }

        /// <summary>
        /// Maps the rows onto T's public fields by column name. Null where the book or sheet is missing.
        /// </summary>
        static public T[] ReadSheet<T>(string id, string sheet)
        {
            if (!HasSheet(id, sheet))
            {
                return null;
            }
            return books[id][sheet].ToObject<T[]>();
        }
    }
}
