/*
 * Defines the editor's error types: a serializable base exception, and four subclasses for a wrong
 * file size, a mismatched file, a file that was not loaded and text with invalid characters. Most
 * subclasses carry extra detail in settable properties. The size and character subclasses also
 * build readable lists from that detail, joining items with commas and a final "or" or "and". Size
 * text comes from Functions.FormatSize.
 */
using System;

namespace Pokemon_Mystery_Gift_Editor
{
    [Serializable]
    public class _ErrorException : Exception
    {
        /// <summary>
        /// Returns the same text as Message, so code that catches the base type can read it under
        /// this name.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return Message;
            }
        }

        public _ErrorException(string errorMessage) : base(errorMessage) { }
        public _ErrorException(string errorMessage, Exception innerException) : base(errorMessage, innerException) { }
    }

    public class FileSizeMismatchException : _ErrorException
    {
        public FileSizeMismatchException(string errorMessage) : base(errorMessage) { }
        /// <summary>
        /// The single-size overloads wrap the value in a one-element array, so the formatting below
        /// handles one allowed size and several in the same way.
        /// </summary>
        public FileSizeMismatchException(string errorMessage, Int64 fileSize, Int64 correctFileSize) : base(errorMessage)
        {
            FileSize = fileSize; CorrectFileSize = new Int64[] { correctFileSize };
        }
        public FileSizeMismatchException(string errorMessage, Int64 fileSize, Int64[] correctFileSize) : base(errorMessage)
        {
            FileSize = fileSize; CorrectFileSize = correctFileSize;
        }
        public FileSizeMismatchException(string errorMessage, Exception innerException) : base(errorMessage, innerException) { }

        public FileSizeMismatchException(string errorMessage, Int64 fileSize, Int64 correctFileSize, Exception innerException) : base(errorMessage, innerException)
        {
            FileSize = fileSize; CorrectFileSize = new Int64[] { correctFileSize };
        }
        public FileSizeMismatchException(string errorMessage, Int64 fileSize, Int64[] correctFileSize, Exception innerException) : base(errorMessage, innerException)
        {
            FileSize = fileSize; CorrectFileSize = correctFileSize;
        }

        public Int64 FileSize { get; set; }
        public string FileSize_Formatted
        {
            get
            {
                return FormatSize(FileSize);
            }
        }
        /// <summary>
        /// Stays null when a constructor without sizes is used, and CorrectFileSize_Formatted reads
        /// its Length, so set it or use a size constructor before formatting.
        /// </summary>
        public Int64[] CorrectFileSize { get; set; }
        public string CorrectFileSize_Formatted
        {
            get
            {
                string result = "";
                
                for (int i = 0; i < CorrectFileSize.Length; i++)
                {
                    result += FormatSize(CorrectFileSize[i]);
                    // ", " follows every size except the last two, and " or " joins the last two.
                    // Three sizes A, B, C give "A, B or C", two give "A or B", one gives just "A",
                    // and an empty array gives "".
                    if (i + 1 < CorrectFileSize.Length - 1)
                        result += ", ";
                    else if (i + 1 == CorrectFileSize.Length - 1)
                        result += " or ";
                }

                return result;
            }
        }

        public string FormatSize(Int64 size)
        {
            return Functions.FormatSize(size);
        }
    }

    public class FileMismatchException : _ErrorException
    {
        public FileMismatchException(string errorMessage) : base(errorMessage) { }
        public FileMismatchException(string errorMessage, Exception innerException) : base(errorMessage, innerException) { }
    }

    public class FileNotLoadedException : _ErrorException
    {
        public FileNotLoadedException(string errorMessage) : base(errorMessage) { }
        public FileNotLoadedException(string errorMessage, string fileName) : base(errorMessage) { FileName = fileName; }
        public FileNotLoadedException(string errorMessage, Exception innerException) : base(errorMessage, innerException) { }
        public FileNotLoadedException(string errorMessage, string fileName, Exception innerException) : base(errorMessage, innerException) { FileName = fileName; }

        /// <summary>
        /// Only the constructors that take fileName set this; the others leave it null.
        /// </summary>
        public string FileName { get; set; }
    }

    public class InvalidCharactersException : _ErrorException
    {
        public InvalidCharactersException(string errorMessage) : base(errorMessage) { }
        public InvalidCharactersException(string errorMessage, char[] invalidCharacters) : base(errorMessage) { InvalidCharacters = invalidCharacters; }
        public InvalidCharactersException(string errorMessage, Exception innerException) : base(errorMessage, innerException) { }
        public InvalidCharactersException(string errorMessage, char[] invalidCharacters, Exception innerException) : base(errorMessage, innerException) { InvalidCharacters = invalidCharacters; }

        public char[] InvalidCharacters { get; set; }
        public string ProperInvalidCharacters
        {
            get
            {
                string result = "";
                for (int i = 0; i < InvalidCharacters.Length; i++)
                {
                    // The first character has no prefix, middle ones get ", " and the last gets "
                    // and ". For '/', ':', '*' this gives "'/', ':' and '*'"; for '/' and ':' it
                    // gives "'/' and ':'"; a single '/' gives "'/'".
                    if (i + 1 == InvalidCharacters.Length && i > 0)
                        result += string.Format(" and '{0}'", InvalidCharacters[i]);
                    else if (i > 0)
                        result += string.Format(", '{0}'", InvalidCharacters[i]);
                    else
                        result += string.Format("'{0}'", InvalidCharacters[i]);
                }
                return result;
            }
        }
    }
}
