/*
 * Static helpers turn objects into XML text with XmlSerializer and back again, and wrap UTF-8 text
 * in Base64. XmlSerialize can also write the same object to a file and can swap angle brackets for
 * parentheses in the text it returns. The Base64 helpers log failures to GameData.console and
 * return an empty string instead of throwing.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace LORDELIO
{
    /// <summary>
    /// Used for all the xml serialization of all GameData properties.
    /// </summary>
    public class XmlFunctions
    {
        /// <summary>
        /// Any failure, such as malformed XML or a type mismatch, returns null instead of throwing.
        /// </summary>
        public static object  XmlDeserialize(Type t, System.IO.StringReader s)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(t);

                return ser.Deserialize(s);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the StringReader overload, this one lets failures propagate to the caller.
        /// </summary>
        public static object XmlDeserialize(Type t, System.IO.StreamReader s)
        {
            XmlSerializer ser = new XmlSerializer(t);

            return ser.Deserialize(s);
        }

        /// <summary>
        /// The object is serialized twice: once into memory for the returned string and, when
        /// filename is not null, again into that file, which is overwritten.
        /// </summary>
        public static string XmlSerialize(object o, string filename, bool replaceXmlBrackets)
        {
            XmlSerializer ser = new XmlSerializer(o.GetType());
            MemoryStream memoryStream = new MemoryStream();
            ser.Serialize(memoryStream, o);

            StreamWriter xmlWriter;
            if (filename != null)
            {
                xmlWriter = new StreamWriter(filename);
                ser.Serialize(xmlWriter, o);
                xmlWriter.Close();
            }

            string re = UTF8ByteArrayToString(memoryStream.ToArray());
            // Example: <a>(x)</a> is returned as (a)&#40;x&#41;(/a).
            if (replaceXmlBrackets)
            {
                // the text's own parentheses as character references, so that only the brackets turn back into < and >
                re = re.Replace("(", "&#40;").Replace(")", "&#41;");
                re = re.Replace("<", "(");
                re = re.Replace(">", ")");
            }
            return re;
        }

        /// <summary>
        /// A null string throws inside the try, so it is logged and yields an empty string like any
        /// other failure.
        /// </summary>
        public static string base64Encode(string data)
        {
            try
            {
                byte[] encData_byte = new byte[data.Length];
                encData_byte = System.Text.Encoding.UTF8.GetBytes(data);
                return Convert.ToBase64String(encData_byte);
            }
            catch (Exception ex)
            {
                GameData.console.AddMessage("Error in base64Encode" + ex.Message);
                return "";
            }
            
        }
        /// <summary>
        /// Input that is not valid Base64 is logged and yields an empty string.
        /// </summary>
        public static string base64Decode(string data)
        {
            try
            {
                System.Text.UTF8Encoding encoder = new System.Text.UTF8Encoding();
                System.Text.Decoder utf8Decode = encoder.GetDecoder();

                byte[] todecode_byte = Convert.FromBase64String(data);
                // The character count is measured first so that the output array is allocated at
                // exactly the decoded length.
                int charCount = utf8Decode.GetCharCount(todecode_byte, 0, todecode_byte.Length);
                char[] decoded_char = new char[charCount];
                utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);
                return new String(decoded_char);
            }
            catch (Exception ex)
            {
                GameData.console.AddMessage("Error in base64Decode" + ex.Message);
                return "";
            }
        }


        /// <summary>
        /// XmlSerialize uses this to turn the memory stream's bytes back into a string.
        /// </summary>
        private static String UTF8ByteArrayToString(Byte[] characters)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetString(characters, 0, characters.Length);
        }

        private static Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetBytes(pXmlString);
        }


    }
}
