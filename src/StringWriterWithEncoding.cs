/*
 * A StringWriter whose Encoding property reports the encoding passed to its constructor instead of
 * the inherited one.
 */
using System.IO;
using System.Text;


namespace Pokemon_Mystery_Gift_Editor
{
    public sealed class StringWriterWithEncoding : StringWriter
    {
        private readonly Encoding encoding;

        public StringWriterWithEncoding(Encoding encoding)
        {
            this.encoding = encoding;
        }

        public override Encoding Encoding { get { return encoding; } }
    }
}
