/*
 * Turns a non-success HTTP response into HttpResponseExceptionWithErrorDetails. It reads the body
 * synchronously and passes on its media type so JSON error details get pretty-printed. Successful
 * responses return without any change.
 */
using System.Net.Http;

namespace SolriVex.Admin.ConsoleApp
{
    public static class HttpResponseMessageExtensions
    {
        public static void EnsureSuccessStatusOrReportDetails(this HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            string content = null;
            System.Net.Http.Headers.MediaTypeHeaderValue contentType = null;
            if (response.Content != null)
            {
                content = response.Content.ReadAsStringAsync().Result;
                contentType = response.Content.Headers.ContentType;
                // The body is read into a string before disposal, and the exception keeps only
                // that string.
                response.Content.Dispose();
            }

            throw new HttpResponseExceptionWithErrorDetails(response.StatusCode, response.ReasonPhrase, content, contentType?.MediaType);
        }
    }
}
