using System;

namespace Dorleria.NetExam.Infrastructure.Common.Data
{
    /// <summary>
    /// A theme of the catalog, under which images are filed.
    /// </summary>
    public record Theme
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
