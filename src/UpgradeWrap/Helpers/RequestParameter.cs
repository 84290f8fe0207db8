/*
 * Models named request parameters as JSON properties. A plain parameter carries a string value and
 * a Post flag. A file parameter carries a COM IStream and a file name instead, always sets Post,
 * and counts as empty only when it has neither.
 */
namespace Syromex.UpgradeWrap.Helpers
{
    using Newtonsoft.Json.Linq;
    using System.Runtime.InteropServices.ComTypes;
    using Syromex.SharpUpgrade;

    internal class RequestParameter : JProperty
    {
        public bool Post;

        public RequestParameter(string name, string value) :
            this(name, value, false){}

        public RequestParameter(string name, string value, bool post)
            : base(name, value)
        {
            this.Post = post;
        }

        public virtual bool IsEmpty
        {
            // A plain parameter is never empty, even when its value is null or an empty string.
            get { return false; }
        }
    }

    internal class RequestFileParameter : RequestParameter
    {
        public IStream Stream;
        public string FileName;
        
        /// <summary>
        /// The JProperty value is null; the content is carried in Stream and FileName.
        /// </summary>
        public RequestFileParameter(string name, IStream stream, string fileName) : base(name, null)
        {
            Post = true;
            this.Stream = stream;
            this.FileName = fileName;   
        }

        public override bool IsEmpty
        {
            get { return string.IsNullOrEmpty(FileName) && Stream == null; }
        }
    }
}
