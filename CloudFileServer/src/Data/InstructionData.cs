/*
 * Holds a header string and a content string as a simple pair, with no logic of its own.
 */
namespace CloudFileServer.Data
{
    public class InstructionData
    {
        /// <summary>
        /// Header
        /// </summary>
        public string Header
        {
            get;
            set;
        }

        /// <summary>
        /// Contents
        /// </summary>
        public string Content
        {
            get;
            set;
        }
    }	
}
