using System;

namespace Dorleria.IA_Testing
{
    /// <summary>
    /// Контекст, который определяет данные, конкретные для текущего клиента
    /// </summary>
    internal static class ClientContext
    {
        /// <summary>
        /// Guid.Empty means no instructor is set.
        /// </summary>
        public static Guid CurrentInstructorId { get; set; } = Guid.Empty;
    }
}
