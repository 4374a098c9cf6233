/*
 * Declares attachment access keyed by AttachmentType: read into an ArrayList with optional
 * locking, store notes text, free, or check whether any exist.
 */
using System.Collections;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Summary description for IDataAttachments.
	/// </summary>
	public interface IDataAttachments
	{
		ArrayList GetAttachment(AttachmentType type, bool doLock);
		void PutAttachment(AttachmentType type, string notes);
		void FreeAttachment(AttachmentType type);
		bool HasAttachments();
	}
}
