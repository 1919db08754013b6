// Stand-in for the update server. Start: dotnet run --project stubs/UpdateServer -- PORT CATALOGUE
// Callers reach it as their HTTP proxy (http://127.0.0.1:PORT), so the URLs in the code stay as
// written. CATALOGUE is a text file of lines name@version@url.
//   askUpd2.php?uid=U               the catalogue's lines; NONE when it has none; KO without a uid
//   chkUpd.php?uid=U&app=A&ver=V    prints the confirmation; OKS when A is in the catalogue, else KO
//   any other path                  the file of that name beside the catalogue, 404 when there is none
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace UpdateServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string catalogue = Path.GetFullPath(args[1]);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://+:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Update server listening on port {0}, catalogue {1}", args[0], catalogue);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context, catalogue);
                }
                catch (Exception err)
                {
                    Console.WriteLine("Error: {0}", err.Message);
                }
                context.Response.Close();
            }
        }

        private static void Answer(HttpListenerContext context, string catalogue)
        {
            string name = Path.GetFileName(context.Request.Url.AbsolutePath);
            var query = context.Request.QueryString;
            string[] lines = File.ReadAllLines(catalogue).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();

            if (name == "askUpd2.php")
            {
                if (string.IsNullOrEmpty(query["uid"]))
                    Send(context, "KO");
                else
                    Send(context, lines.Length == 0 ? "NONE" : string.Join("\n", lines));
            }
            else if (name == "chkUpd.php")
            {
                string uid = query["uid"], app = query["app"], ver = query["ver"];
                if (string.IsNullOrEmpty(uid) || string.IsNullOrEmpty(app) || string.IsNullOrEmpty(ver))
                {
                    Send(context, "KO");
                    return;
                }
                bool known = lines.Any(l => l.Split('@')[0] == app);
                Console.WriteLine("Confirmation uid={0} app={1} ver={2}: {3}", uid, app, ver, known ? "OKS" : "KO");
                Send(context, known ? "OKS" : "KO");
            }
            else
            {
                string file = Path.Combine(Path.GetDirectoryName(catalogue), name);
                if (name.Length == 0 || !File.Exists(file))
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                byte[] data = File.ReadAllBytes(file);
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
            }
        }

        private static void Send(HttpListenerContext context, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            context.Response.ContentType = "text/plain";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
        }
    }
}
