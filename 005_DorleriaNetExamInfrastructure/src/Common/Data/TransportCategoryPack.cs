using System;

namespace Dorleria.NetExam.Infrastructure.Common.Data
{
    /// <summary>
    /// A pack of transport categories with its own tickets, such as "A, B, M"; the Id is that of the
    /// catalog group.
    /// </summary>
    public record TransportCategoryPack
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
