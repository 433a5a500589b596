/*
 * Serves files under a document root over HTTP. Start opens an HttpListener and a background
 * thread, and that thread hands each incoming request to the thread pool. There Respond maps the
 * URL path to a file: .rdr files are run through ScriptEngine with the visitor's session, and
 * other files are sent as they are. All pool threads share one session dictionary, so every access
 * to it takes its lock. Start must be called first, because Listen and Respond read the listener
 * and the root that it sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace Produire.WebServer
{
    /// <summary>
    /// Webサーバー
    /// </summary>
    public class RdrWebServer
    {
        /// <summary>
        /// Null until Start runs, which is why IsLaunch checks for null before asking IsListening.
        /// </summary>
        private HttpListener listener;
        private string documentRoot;
        /// <summary>
        /// セッション (GUIDごと)
        /// </summary>
        private Dictionary<string, SessionData> sessions = new Dictionary<string, SessionData>();

        /// <summary>
        /// 起動中かどうか
        /// </summary>
        public bool IsLaunch
        {
            // False before Start and after the listener stops listening.
            get { return listener != null && listener.IsListening; }
        }

        /// <summary>
        /// 起動する
        /// </summary>
        /// <param name="prefix">待ち受けるURL</param>
        /// <param name="documentRoot">ドキュメントルート</param>
        public void Start(string prefix, string documentRoot)
        {
            // The root is stored before the listening thread starts, so Respond never reads it
            // unset.
            this.documentRoot = documentRoot;
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            var thread = new Thread(Listen);
            // A background thread does not keep the process alive, and Start returns at once while
            // Listen blocks.
            thread.IsBackground = true;
            thread.Start();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                // GetContext blocks until a request arrives; queuing each context to the pool
                // keeps a slow script page from holding up the next request.
                ThreadPool.QueueUserWorkItem(Respond, listener.GetContext());
            }
        }

        /// <summary>
        /// 要求に応答する
        /// </summary>
        private void Respond(object state)
        {
            var context = (HttpListenerContext)state;
            var response = context.Response;
            byte[] body;
            try
            {
                // For example, root C:\www and URL /docs/a%20b.html give C:\www\docs\a b.html. The
                // leading slash is trimmed because Path.Combine returns a rooted second part alone
                // and drops the root.
                string path = Path.Combine(documentRoot, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
                // A folder URL such as / serves that folder's index.html; if that file is missing,
                // the next check gives 404.
                if (Directory.Exists(path))
                    path = Path.Combine(path, "index.html");
                if (!File.Exists(path))
                {
                    response.StatusCode = 404;
                    body = Encoding.UTF8.GetBytes("Not Found");
                }
                else if (Path.GetExtension(path).ToLower() == ".rdr")
                {
                    // The script writes its page into this buffer, and the whole text is encoded
                    // once as UTF-8, matching the charset in the content type.
                    var output = new StringWriter();
                    new ScriptEngine().Run(path, GetSession(context), output);
                    response.ContentType = "text/html; charset=utf-8";
                    body = Encoding.UTF8.GetBytes(output.ToString());
                }
                else
                {
                    // The type comes from the extension, so style.css gets text/css.
                    response.ContentType = MimeMapping.GetMimeMapping(path);
                    body = File.ReadAllBytes(path);
                }
            }
            catch (Exception e)
            {
                // Any failure in lookup, reading or the script becomes a 500 whose body is the
                // exception message.
                response.StatusCode = 500;
                body = Encoding.UTF8.GetBytes(e.Message);
            }
            // Sending is kept apart from building the body, so an error while writing is not
            // turned into a 500 for a connection that is gone.
            try
            {
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
            catch (Exception)
            {
                // 相手が切断したときは応答を捨てる
                response.Abort();
            }
        }

        /// <summary>
        /// 訪問者のセッションを得る (無いか期限切れなら新しく作り、クッキーで渡す)
        /// </summary>
        private SessionData GetSession(HttpListenerContext context)
        {
            Cookie cookie = context.Request.Cookies["SessionID"];
            SessionData session;
            lock (sessions)
            {
                // A new session is made when there is no cookie, when the ID is unknown (sessions
                // live only in this dictionary, so IDs from before a restart are unknown), or when
                // the session has expired.
                if (cookie == null || !sessions.TryGetValue(cookie.Value, out session) || session.Expires < DateTime.Now)
                {
                    session = new SessionData();
                    session.Guid = System.Guid.NewGuid().ToString();
                    sessions[session.Guid] = session;
                    // The cookie is sent only for a new session, so a returning visitor gets no
                    // Set-Cookie header. Path / makes the browser send it with every page.
                    context.Response.SetCookie(new Cookie("SessionID", session.Guid, "/"));
                }
                // Expiry slides with each request: visits at 10:00 and 10:15 keep the session
                // until 10:35.
                session.Expires = DateTime.Now.AddMinutes(20);
            }
            return session;
        }
    }
}
