using System;
using System.Collections.Generic;

namespace Dorleria.NetExam.Infrastructure.Common.Data
{
    public record Question
    {
        public Guid Id { get; set; }

        public string Text { get; set; }

        public string Comments { get; set; }

        public Guid? ImageId { get; set; }

        /// <summary>
        /// Zero-based position of the question in its ticket.
        /// </summary>
        public int? OriginalNum { get; set; }

        public List<Answer> Answers { get; set; }
    }
}
