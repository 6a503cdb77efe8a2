namespace EVDAFEN
{
	public static class ArrayExtensions
	{
		/// <summary>
		/// A new array holding the items of pFirst followed by those of pSecond.
		/// </summary>
		public static string[] Concatenate(this string[] pFirst, string[] pSecond)
		{
			string[] result = new string[pFirst.Length + pSecond.Length];
			pFirst.CopyTo(result, 0);
			pSecond.CopyTo(result, pFirst.Length);
			return result;
		}
	}
}
