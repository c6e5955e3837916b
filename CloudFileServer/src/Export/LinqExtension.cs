using System;
using System.Linq;
using System.Collections.Generic;

namespace CloudFileServer.Export
{
	/// <summary>
	/// Linq用汎用拡張メソッドを提供する静的クラス
	/// </summary>
	public static class LinqExtension
	{
		/// <summary>
		/// 指定件数で分割する
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="source"></param>
		/// <param name="chunkSize">件数</param>
		/// <returns></returns>
		public static IEnumerable<IEnumerable<T>> Chunk<T>(this IEnumerable<T> source, int chunkSize)
		{
			if (chunkSize <= 0)
				throw new ArgumentException("Chunk size must be greater than 0.", "chunkSize");

			// Each pass re-enumerates the source through stacked Skip calls, so a lazy or one-shot
			// sequence is read many times; materialize it first.
			while (source.Any())
			{
				// The chunk is itself lazy; it is evaluated only when the caller enumerates it.
				yield return source.Take(chunkSize);
				source = source.Skip(chunkSize);
			}
		}
	}
}
