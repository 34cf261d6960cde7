/*
 * Stand-in for the web translation service that LanguageCards.GoogleTranslate calls (the retired AJAX language
 * API at http://ajax.googleapis.com/ajax/services/language/translate). It answers the same request,
 * .../ajax/services/language/translate?v=1.0&q=TEXT&langpair=FROM|TO, with the same JSON reply, looking the text
 * up in a word list file: one translation a line, "FROM|TO<tab>TEXT<tab>TRANSLATION"; lines starting with # are
 * comments. A text that the list does not hold gets a reply with no responseData and status 404.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace TranslationServer
{
    public class TranslationServer : IDisposable
    {
        public const string TranslatePath = "/ajax/services/language/translate";

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, string> translations = new Dictionary<string, string>();
        private readonly JavaScriptSerializer serializer = new JavaScriptSerializer();

        /// <summary>
        /// Reads the word list and starts to answer requests under the prefix, such as "http://127.0.0.1:8080/".
        /// </summary>
        public TranslationServer(string prefix, string wordListFile)
        {
            foreach (string line in File.ReadAllLines(wordListFile, Encoding.UTF8))
            {
                string[] fields = line.Split('\t');
                if (fields.Length == 3 && !line.StartsWith("#"))
                {
                    translations[fields[0].ToLowerInvariant() + "\t" + fields[1]] = fields[2];
                }
            }

            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (InvalidOperationException)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            using (HttpListenerResponse response = context.Response)
            {
                if (!context.Request.Url.AbsolutePath.EndsWith(TranslatePath))
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                    return;
                }

                string text = context.Request.QueryString["q"] ?? string.Empty;
                string languagePair = (context.Request.QueryString["langpair"] ?? string.Empty).ToLowerInvariant();
                string translation;
                var reply = new Dictionary<string, object>();
                if (translations.TryGetValue(languagePair + "\t" + text, out translation))
                {
                    reply["responseData"] = new Dictionary<string, object> { { "translatedText", translation } };
                    reply["responseDetails"] = null;
                    reply["responseStatus"] = 200;
                }
                else
                {
                    reply["responseData"] = null;
                    reply["responseDetails"] = "no translation for this text and language pair";
                    reply["responseStatus"] = 404;
                }

                byte[] body = Encoding.UTF8.GetBytes(serializer.Serialize(reply));
                response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
