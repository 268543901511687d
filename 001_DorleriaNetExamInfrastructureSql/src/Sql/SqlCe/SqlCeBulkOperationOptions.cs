namespace Dorleria.NetExam.Infrastructure.SqlCE.Sql.SqlCe
{
	/// <summary>
	/// How a bulk copy treats its rows; with none set, the first row that fails stops the copy.
	/// </summary>
	public enum SqlCeBulkOperationOptions
	{
		/// <summary>
		/// A row the database refuses, such as one with a key already present, is left out and the
		/// copy goes on.
		/// </summary>
		SkipFailureRows = 1
	}
}
