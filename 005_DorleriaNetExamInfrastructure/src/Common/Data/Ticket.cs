using System;

namespace Dorleria.NetExam.Infrastructure.Common.Data
{
    /// <summary>
    /// A ticket as the program shows it: an official one from the catalog, or an instructor's own
    /// (custom) one from the user database.
    /// </summary>
    public record Ticket
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Zero-based position of the ticket in its catalog list.
        /// </summary>
        public int? OriginalNum { get; set; }

        public bool? IsCustom { get; set; }
    }
}
