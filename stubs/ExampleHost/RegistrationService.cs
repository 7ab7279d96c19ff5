// Stand-in for the maker's registration web service, which can't be reached here: a small SOAP
// endpoint on this machine that reads InsertRegistration requests in the document/literal form
// of RegistrationInsertWS, prints the fields it receives and answers INSERTED with ErrorCode 0.
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace ExampleHost
{
	public class RegistrationService
	{
		private const string s_Namespace = "http://www.obvilix.com";
		private const string s_Answer =
			"<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
			"<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
			"<InsertRegistrationResponse xmlns=\"" + s_Namespace + "\">" +
			"<InsertRegistrationResult>INSERTED</InsertRegistrationResult><ErrorCode>0</ErrorCode>" +
			"</InsertRegistrationResponse></soap:Body></soap:Envelope>";

		private HttpListener m_Listener = new HttpListener();

		/// <summary>
		/// Starts answering on the host and port of serviceUrl.
		/// </summary>
		public RegistrationService(string serviceUrl)
		{
			m_Listener.Prefixes.Add(new Uri(serviceUrl).GetLeftPart(UriPartial.Authority) + "/");
			m_Listener.Start();
			Thread thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext context = m_Listener.GetContext();
				XmlDocument request = new XmlDocument();
				request.Load(context.Request.InputStream);
				XmlNamespaceManager names = new XmlNamespaceManager(request.NameTable);
				names.AddNamespace("o", s_Namespace);

				StringBuilder fields = new StringBuilder("Registration service received:");
				foreach (XmlNode field in request.SelectNodes("//o:AuthHeader/* | //o:InsertRegistration/*", names))
					fields.AppendFormat(" {0}='{1}'", field.LocalName, field.InnerText);
				Console.WriteLine(fields);

				byte[] answer = Encoding.UTF8.GetBytes(s_Answer);
				context.Response.ContentType = "text/xml; charset=utf-8";
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}
		}
	}
}
