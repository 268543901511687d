/*
 * Internal contract that maps a field name to its column name and gives the table name.
 */
namespace Dorleria.NetExam.Infrastructure.EF.Shared
{
    internal interface IDbSchemaProvider
    {
        string GetDbColumnName(string fieldName);

        string TableName { get; }
    }
}
