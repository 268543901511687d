/*
 * Immutable record that holds the password for the official database connection.
 */
using NetExamCDB.SharedDTO;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Services.Secret;

public record ConnectionSecrets(
    string OfficialDatabasePassword);
