/*
 * Version contract exposing the IDatabase, the current content version as a string and the
 * database version as a number, and two update calls that take no arguments.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services
{
    public interface IDbVersionService
    {
        IDatabase Database { get; }

        string ContentVersion { get; }
        int DatabaseVersion { get; }

        void UpdateDatabase();
        void UpdateContent();
    }
}
