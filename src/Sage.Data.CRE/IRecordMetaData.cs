namespace Sage.Data.CRE
{
   /// <summary>
   /// Represents RecordMetaData
   /// </summary>
   public interface IRecordMetaData
   {
      /// <summary>
      /// Gets the  File Description
      /// </summary>
      /// <returns>Returns the File Description</returns>
      string Description();

      /// <summary>
      /// Gets the FileName
      /// </summary>
      /// <returns>Returns the Filename</returns>
      string FileName();

      /// <summary>
      /// Tells if the file is a custom user defined file
      /// </summary>
      /// <returns>Returns if the file is user defined</returns>
      /// <remarks>
      /// 1. Every custom user defined file has xf_keywords field in TSDICTNRY.dat with value CUSTOM
      /// 2. Every custom user defined file has atleast 1 File link created via ledges or other BAAN tool.
      /// </remarks>
      bool IsCustom();
   }

}
