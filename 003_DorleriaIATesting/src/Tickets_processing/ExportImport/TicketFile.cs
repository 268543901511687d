/*
 * Builds a data set of three tables, each made by FileTable from column names and types and each
 * producing its own row class, whose properties read and write cells by column name. Questions
 * point to tickets through ticket_id and answers to questions through question_id; these are plain
 * columns with no relation or constraint declared, so the data set does not check that the target
 * row exists. Rows are made with the table's NewRow and added through its Add method.
 */
using System;
using System.Data;

namespace Dorleria.IA_Testing.Tickets_processing.ExportImport
{
    /// <summary>
    /// The file of exported tests: flat tables of tickets, their questions and the questions'
    /// answers, linked by ids and written as XML (images as base64).
    /// </summary>
    public class TicketFile : DataSet
    {
        public TicketFile()
        {
            // The data set name is the root element name in the XML the data set writes; tables
            // are added in this order, and the properties keep the same instances.
            DataSetName = nameof(TicketFile);
            Tables.Add(Tickets = new TicketsDataTable());
            Tables.Add(Questions = new QuestionsDataTable());
            Tables.Add(Answers = new AnswersDataTable());
        }

        public TicketsDataTable Tickets { get; }

        public QuestionsDataTable Questions { get; }

        public AnswersDataTable Answers { get; }

        /// <summary>
        /// A table of the file, created with its columns.
        /// </summary>
        public abstract class FileTable<TRow> : TypedTableBase<TRow> where TRow : DataRow
        {
            /// <summary>
            /// Columns are added in the order given, all left nullable, and their names are both
            /// the cell keys the row properties use and the element names in the written XML, so a
            /// rename must be made in the table list and the row class alike.
            /// </summary>
            protected FileTable(string name, params (string Name, Type Type)[] columns)
            {
                TableName = name;
                foreach (var column in columns)
                {
                    Columns.Add(column.Name, column.Type);
                }
            }

            /// <summary>
            /// This override and each table's NewRowFromBuilder make NewRow, and rows loaded from
            /// XML, come out as TRow, which the cast in NewAnswersRow relies on.
            /// </summary>
            protected override Type GetRowType() => typeof(TRow);

            /// <summary>
            /// Rows.Add throws when the row belongs to another table or is already in this one.
            /// </summary>
            protected void AddRow(TRow row) => Rows.Add(row);
        }

        public class TicketsDataTable : FileTable<TicketsRow>
        {
            public TicketsDataTable()
                : base("Tickets", ("id", typeof(Guid)), ("instructor_id", typeof(Guid)),
                    ("category_orginal_num", typeof(int)), ("name", typeof(string)))
            {
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new TicketsRow(builder);

            public void AddTicketsRow(TicketsRow row) => AddRow(row);
        }

        public class QuestionsDataTable : FileTable<QuestionsRow>
        {
            public QuestionsDataTable()
                : base("Questions", ("id", typeof(Guid)), ("ticket_id", typeof(Guid)), ("text", typeof(string)),
                    ("OriginalNum", typeof(int)), ("comments", typeof(string)), ("image_name", typeof(string)),
                    ("image", typeof(byte[])), ("question_category_id", typeof(Guid)))
            {
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new QuestionsRow(builder);

            public void AddQuestionsRow(QuestionsRow row) => AddRow(row);
        }

        public class AnswersDataTable : FileTable<AnswersRow>
        {
            public AnswersDataTable()
                : base("Answers", ("id", typeof(Guid)), ("question_id", typeof(Guid)), ("text", typeof(string)),
                    ("isCorrect", typeof(bool)), ("Num", typeof(int)))
            {
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new AnswersRow(builder);

            public AnswersRow NewAnswersRow() => (AnswersRow)NewRow();

            public void AddAnswersRow(AnswersRow row) => AddRow(row);
        }

        public class TicketsRow : DataRow
        {
            internal TicketsRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>
            /// Cells are cast directly, so reading one still empty (DBNull) throws
            /// InvalidCastException; for example, a new row read before id is set.
            /// </summary>
            public Guid id { get => (Guid)this["id"]; set => this["id"] = value; }

            public Guid instructor_id { get => (Guid)this["instructor_id"]; set => this["instructor_id"] = value; }

            public int category_orginal_num { get => (int)this["category_orginal_num"]; set => this["category_orginal_num"] = value; }

            public string name { get => (string)this["name"]; set => this["name"] = value; }
        }

        /// <summary>
        /// Comments, image and its category are left empty where a question has none; they read
        /// as null, and the category as an empty id.
        /// </summary>
        public class QuestionsRow : DataRow
        {
            internal QuestionsRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public Guid id { get => (Guid)this["id"]; set => this["id"] = value; }

            public Guid ticket_id { get => (Guid)this["ticket_id"]; set => this["ticket_id"] = value; }

            /// <summary>
            /// Unlike the properties from comments down, text is cast directly and throws when
            /// empty.
            /// </summary>
            public string text { get => (string)this["text"]; set => this["text"] = value; }

            public int OriginalNum { get => (int)this["OriginalNum"]; set => this["OriginalNum"] = value; }

            public string comments { get => this["comments"] as string; set => this["comments"] = value; }

            public string image_name { get => this["image_name"] as string; set => this["image_name"] = value; }

            public byte[] image { get => this["image"] as byte[]; set => this["image"] = value; }

            public Guid question_category_id
            {
                get => this["question_category_id"] is Guid id ? id : Guid.Empty;
                set => this["question_category_id"] = value;
            }
        }

        public class AnswersRow : DataRow
        {
            internal AnswersRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public Guid id { get => (Guid)this["id"]; set => this["id"] = value; }

            public Guid question_id { get => (Guid)this["question_id"]; set => this["question_id"] = value; }

            public string text { get => (string)this["text"]; set => this["text"] = value; }

            /// <summary>
            /// An empty isCorrect or Num throws on read, as the other directly cast properties do.
            /// </summary>
            public bool isCorrect { get => (bool)this["isCorrect"]; set => this["isCorrect"] = value; }

            public int Num { get => (int)this["Num"]; set => this["Num"] = value; }
        }
    }
}
