// Stand-in for the weather web service (weather.service.msn.com) that WeatherPanel asks. It runs
// on this machine and is set as the http_proxy, so the URLs in WeatherPanel stay as they are:
// find.aspx lists the cities whose name holds weasearchstr (any case); data.aspx gives the current
// weather and the forecast for today and four days, dated from today, for wealocations in the
// degree type weadegreetype. The cities come from cities.xml beside this program.
//
//   mono WeatherService.exe [port [pid]]   listens on 127.0.0.1 (port 0 or none: a free one),
//                                          prints the port it took on its first line, and ends
//                                          when process pid (the one that started it) has ended
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;

namespace WeatherService
{
    static class Program
    {
        static XmlDocument cities = new XmlDocument();

        static void Main(string[] args)
        {
            cities.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cities.xml"));
            TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 0);
            listener.Start();
            Console.WriteLine(((IPEndPoint)listener.LocalEndpoint).Port);
            Console.Out.Flush();
            if (args.Length > 1)
            {
                int parent = int.Parse(args[1]);
                new System.Threading.Thread(delegate ()
                {
                    while (true)
                    {
                        System.Threading.Thread.Sleep(1000);
                        if (!Directory.Exists("/proc/" + parent)) System.Diagnostics.Process.GetCurrentProcess().Kill();
                    }
                }) { IsBackground = true }.Start();
            }
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try { Answer(client.GetStream()); }
                    catch (IOException) { }
                }
            }
        }

        static void Answer(NetworkStream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            string status = "200 OK";
            string body = "";
            Uri url;
            if (request.Length < 2 || !Uri.TryCreate(new Uri("http://weather.service.msn.com/"), request[1], out url))
            {
                status = "400 Bad Request";
            }
            else
            {
                Dictionary<string, string> query = Query(url.Query);
                if (url.AbsolutePath.EndsWith("/find.aspx")) body = Find(Get(query, "weasearchstr"));
                else if (url.AbsolutePath.EndsWith("/data.aspx")) body = Data(Get(query, "wealocations"), Get(query, "weadegreetype"));
                else status = "404 Not Found";
            }
            byte[] content = Encoding.UTF8.GetBytes(body);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: "
                + content.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(content, 0, content.Length);
        }

        static Dictionary<string, string> Query(string query)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string pair in query.TrimStart('?').Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) values[pair.Substring(0, eq).ToLowerInvariant()] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return values;
        }

        static string Get(Dictionary<string, string> query, string name)
        {
            string value;
            return query.TryGetValue(name, out value) ? value : "";
        }

        static string Find(string name)
        {
            StringBuilder xml = new StringBuilder("<weatherdata>");
            foreach (XmlElement city in cities.DocumentElement.SelectNodes("city"))
            {
                if (name.Trim().Length > 0 && city.GetAttribute("name").IndexOf(name.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    xml.Append("<weather weatherlocationcode=\"" + Escape(city.GetAttribute("code")) + "\" weatherlocationname=\"" + Escape(city.GetAttribute("name")) + "\" />");
                }
            }
            return xml.Append("</weatherdata>").ToString();
        }

        static string Data(string code, string degreeType)
        {
            StringBuilder xml = new StringBuilder("<weatherdata>");
            bool fahrenheit = degreeType.ToUpperInvariant() != "C";
            foreach (XmlElement city in cities.DocumentElement.SelectNodes("city"))
            {
                if (city.GetAttribute("code") != code) continue;
                DateTime today = DateTime.Today;
                XmlElement current = (XmlElement)city.SelectSingleNode("current");
                xml.Append("<weather weatherlocationcode=\"" + Escape(code) + "\" weatherlocationname=\"" + Escape(city.GetAttribute("name")) + "\" degreetype=\"" + (fahrenheit ? "F" : "C") + "\">");
                xml.Append("<current temperature=\"" + Degrees(current, "temperature", fahrenheit) + "\" skycode=\"" + current.GetAttribute("skycode")
                    + "\" skytext=\"" + Escape(current.GetAttribute("skytext")) + "\" date=\"" + Date(today) + "\" day=\"" + today.DayOfWeek + "\" />");
                int n = 0;
                foreach (XmlElement day in city.SelectNodes("day"))
                {
                    DateTime date = today.AddDays(n++);
                    xml.Append("<forecast low=\"" + Degrees(day, "low", fahrenheit) + "\" high=\"" + Degrees(day, "high", fahrenheit) + "\" skycodeday=\"" + day.GetAttribute("skycode")
                        + "\" skytextday=\"" + Escape(day.GetAttribute("skytext")) + "\" date=\"" + Date(date) + "\" day=\"" + date.DayOfWeek + "\" precip=\"" + day.GetAttribute("precip") + "\" />");
                }
                xml.Append("</weather>");
            }
            return xml.Append("</weatherdata>").ToString();
        }

        static string Degrees(XmlElement element, string name, bool fahrenheit)
        {
            int celsius = int.Parse(element.GetAttribute(name), CultureInfo.InvariantCulture);
            return (fahrenheit ? (int)Math.Round(celsius * 9 / 5.0 + 32) : celsius).ToString(CultureInfo.InvariantCulture);
        }

        static string Date(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        static string Escape(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }
    }
}
