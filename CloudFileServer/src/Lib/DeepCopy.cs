/*
 * Deep-copies any data-contract-serializable object by writing it to an in-memory stream and
 * reading it back.
 */
using System;
using System.Runtime.Serialization;

// エレガントではないけど、メモリにコピーをして、丸ごとコピーするという方法です。SerializableAttrを付ける必要があるようです。

namespace CloudFileServer.Lib
{
  public static class DeepCopy
  {
    public static T CloneDeep<T>(this T target)
    {
      object obj = null;
      Type type = target == null ? typeof(T) : target.GetType();
      using (var ms = new System.IO.MemoryStream())
      {
        // The final true preserves object references, so shared objects and cycles in the graph
        // come back shared rather than duplicated.
        var serializer =
          new DataContractSerializer(type, null, int.MaxValue, false, true, null);
        serializer.WriteObject(ms, target);
        ms.Position = 0;
        obj = serializer.ReadObject(ms);
      }
      return (T)obj;
    }
  }
}
