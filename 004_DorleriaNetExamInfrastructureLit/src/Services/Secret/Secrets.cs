/*
 * Top-level secrets record, with the connection secrets stored under ConnectionStrings.
 */
using NetExamCDB.SharedDTO;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Services.Secret;

public record Secrets(
    ConnectionSecrets ConnectionStrings);
