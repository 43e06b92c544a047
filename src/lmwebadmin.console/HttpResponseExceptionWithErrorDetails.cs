/*
 * Wraps a failed HTTP response in an exception. The exception's message carries the status code,
 * the reason phrase and the body, and a JSON body is pretty-printed so it reads well when the
 * exception is printed. The constructor builds that message through FormatContent, while the
 * properties keep the raw, unformatted values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace SolriVex.Admin.ConsoleApp
{
    public class HttpResponseExceptionWithErrorDetails : Exception
    {
        public HttpStatusCode StatusCode { get; private set; }

        public string ReasonPhrase { get; private set; }

        public string Content { get; private set; }

        public HttpResponseExceptionWithErrorDetails(HttpStatusCode statusCode, string reasonPhrase, string content, string contentType)
            : base(string.Format("HTTP error response: {0} {1}\r\nContent:\r\n{2}",
                                 statusCode, reasonPhrase, FormatContent(content, contentType)))
        {
            this.StatusCode = statusCode;
            this.ReasonPhrase = reasonPhrase;
            this.Content = content;
        }

        public static string FormatContent(string content, string contentType)
        {
            // The media type is compared exactly and case-sensitively. Any exception while parsing
            // falls back to the unchanged body, so the original error text is never lost.
            if (contentType == "application/json")
            {
                string formattedContent;
                try
                {
                    JToken j = JToken.Parse(content);
                    formattedContent = j.ToString(Formatting.Indented);
                }
                catch (Exception)
                {
                    formattedContent = content;
                }

                return formattedContent;
            }

            return content;
        }
    }
}
