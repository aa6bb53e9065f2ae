/*
 * Holds view options for the file storage listing, here what clicking a file does.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Runtime.Serialization;

namespace QuaraNo.Cms.FileStorage.Common
{
	public class FileStorageViewSettings
	{
		public enum FileNodeClickAction
		{
			Download,
			Details
		}

		public virtual FileNodeClickAction? ActionOnClickFile { get; set; }

		/// <summary>
		/// Newtonsoft calls this on a deserialization error for this object and marks the error
		/// handled, so bad input leaves the property at its default instead of throwing.
		/// </summary>
		[OnError()]
		internal void OnError(StreamingContext context, ErrorContext errorContext)
		{
			errorContext.Handled = true;
		}
	}
}
