// Stand-in for the app's mobile web service: HTTPS, the certificate and the SOAP 1.1 endpoint.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using EvdaVia.MobileWebService;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace MobileWebService
{
    /// <summary>
    /// Starts the stand-in service: https://localhost:PORT/AldenorStudio/MobileWebService answering
    /// the SOAP 1.1 calls of SwQtMobileWebServiceClient from a SQLite database.
    /// </summary>
    public static class StubServer
    {
        /// <summary>
        /// The path the client posts to.
        /// </summary>
        public const string ServicePath = "/AldenorStudio/MobileWebService";

        private const string Tempuri = "http://tempuri.org/";
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>
        /// Opens or creates the database, runs the SQL files in order, makes or reuses the
        /// certificate (PEM at certificatePemPath, key at certificatePemPath + ".key") and returns the
        /// started server listening on 127.0.0.1:port.
        /// </summary>
        public static WebApplication Start(int port, string databasePath, string certificatePemPath, IEnumerable<string> sqlFiles)
        {
            StubDatabase database = new StubDatabase(databasePath);
            foreach (string strFile in sqlFiles ?? Enumerable.Empty<string>())
            {
                database.RunFile(strFile);
            }
            X509Certificate2 certificate = LoadOrCreateCertificate(certificatePemPath);
            StubOperations operations = new StubOperations(database);

            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(certificate)));
            WebApplication app = builder.Build();
            app.MapPost(ServicePath, context => HandleAsync(context, operations));
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        /// <summary>
        /// Loads the certificate and key when both files exist, else makes a self-signed one for
        /// localhost and writes both as PEM.
        /// </summary>
        public static X509Certificate2 LoadOrCreateCertificate(string certificatePemPath)
        {
            string strKeyPath = certificatePemPath + ".key";
            if (!File.Exists(certificatePemPath) || !File.Exists(strKeyPath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(certificatePemPath)));
                using (RSA rsa = RSA.Create(2048))
                {
                    CertificateRequest request = new CertificateRequest("CN=MobileWebService stand-in", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    SubjectAlternativeNameBuilder san = new SubjectAlternativeNameBuilder();
                    san.AddDnsName("localhost");
                    san.AddIpAddress(IPAddress.Loopback);
                    request.CertificateExtensions.Add(san.Build());
                    request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
                    request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
                    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                    using (X509Certificate2 created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5)))
                    {
                        File.WriteAllText(strKeyPath, rsa.ExportPkcs8PrivateKeyPem());
                        File.WriteAllText(certificatePemPath, created.ExportCertificatePem());
                    }
                }
            }
            return X509Certificate2.CreateFromPemFile(certificatePemPath, strKeyPath);
        }

        /// <summary>
        /// Answers one SOAP call: the operation from the SOAPAction header, its parameters read as
        /// the contract's Begin method names and types them, the result written as its End method
        /// returns it; an unknown operation or a failure answers a fault with status 500.
        /// </summary>
        private static async Task HandleAsync(HttpContext context, StubOperations operations)
        {
            string strAction = context.Request.Headers["SOAPAction"].ToString().Trim('"');
            string strOperation = strAction.Substring(strAction.LastIndexOf('/') + 1);
            MemoryStream body = new MemoryStream();
            await context.Request.Body.CopyToAsync(body);
            body.Position = 0;

            byte[] response;
            try
            {
                MethodInfo begin = typeof(IStudioMobileWebService).GetMethod("Begin" + strOperation);
                MethodInfo end = typeof(IStudioMobileWebService).GetMethod("End" + strOperation);
                ParameterInfo[] parameters = begin?.GetParameters().Where(p => p.ParameterType != typeof(AsyncCallback) && p.Name != "asyncState").ToArray();
                MethodInfo implementation = begin == null ? null : typeof(StubOperations).GetMethod(strOperation, parameters.Select(p => p.ParameterType).ToArray());
                if (end == null || implementation == null)
                {
                    throw new InvalidOperationException($"Unknown operation '{strOperation}'.");
                }
                object result = implementation.Invoke(operations, ReadArguments(body, strOperation, parameters));
                response = WriteEnvelope(writer =>
                {
                    writer.WriteStartElement(strOperation + "Response", Tempuri);
                    new DataContractSerializer(end.ReturnType, strOperation + "Result", Tempuri).WriteObject(writer, result);
                    writer.WriteEndElement();
                });
                context.Response.StatusCode = 200;
            }
            catch (Exception ex)
            {
                string strMessage = (ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex).Message;
                response = WriteEnvelope(writer =>
                {
                    writer.WriteStartElement("s", "Fault", SoapNamespace);
                    writer.WriteElementString("faultcode", "s:Server");
                    writer.WriteElementString("faultstring", strMessage);
                    writer.WriteEndElement();
                });
                context.Response.StatusCode = 500;
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            await context.Response.Body.WriteAsync(response);
        }

        /// <summary>
        /// Reads the operation element's children, one per parameter, each by its name.
        /// </summary>
        private static object[] ReadArguments(Stream body, string strOperation, ParameterInfo[] parameters)
        {
            object[] args = parameters.Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
            using (XmlReader reader = XmlReader.Create(body, new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true }))
            {
                while (reader.Read() && !(reader.NodeType == XmlNodeType.Element && reader.LocalName == strOperation && reader.NamespaceURI == Tempuri))
                {
                }
                if (reader.EOF || reader.IsEmptyElement)
                {
                    return args;
                }
                reader.ReadStartElement();
                while (reader.MoveToContent() == XmlNodeType.Element)
                {
                    int intIndex = Array.FindIndex(parameters, p => p.Name == reader.LocalName);
                    if (intIndex < 0)
                    {
                        reader.Skip();
                        continue;
                    }
                    ParameterInfo parameter = parameters[intIndex];
                    args[intIndex] = new DataContractSerializer(parameter.ParameterType, parameter.Name, Tempuri).ReadObject(reader);
                }
            }
            return args;
        }

        /// <summary>
        /// A SOAP 1.1 envelope around what writeBody writes, as UTF-8 bytes.
        /// </summary>
        private static byte[] WriteEnvelope(Action<XmlWriter> writeBody)
        {
            MemoryStream stream = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("s", "Envelope", SoapNamespace);
                writer.WriteStartElement("s", "Body", SoapNamespace);
                writeBody(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return stream.ToArray();
        }
    }
}
