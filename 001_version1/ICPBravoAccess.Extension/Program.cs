using System;
using System.IO;
using System.Text;
using ICPBravoAccess.Windows.Common.core;
using Newtonsoft.Json;

namespace ICPBravoAccess.Extension
{
    /// <summary>
    /// Host de native messaging do navegador: cada mensagem é um tamanho de 4 bytes (little-endian)
    /// seguido do JSON em UTF-8; a resposta volta no mesmo formato.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            using (Stream input = Console.OpenStandardInput())
            using (Stream output = Console.OpenStandardOutput())
            {
                string request;
                while ((request = ReadMessage(input)) != null)
                {
                    byte[] response = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Controller.Handle(request)));
                    output.Write(BitConverter.GetBytes(response.Length), 0, 4);
                    output.Write(response, 0, response.Length);
                    output.Flush();
                }
            }
        }

        /// <summary>
        /// Lê uma mensagem; null quando a entrada termina.
        /// </summary>
        private static string ReadMessage(Stream input)
        {
            byte[] length = ReadBytes(input, 4);
            if (length == null)
            {
                return null;
            }
            byte[] message = ReadBytes(input, BitConverter.ToInt32(length, 0));
            return message == null ? null : Encoding.UTF8.GetString(message);
        }

        private static byte[] ReadBytes(Stream input, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = input.Read(buffer, read, count - read);
                if (n == 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }
    }
}
