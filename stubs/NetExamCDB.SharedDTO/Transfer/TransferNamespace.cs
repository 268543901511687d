// Stand-in for the catalog's record library NetExamCDB.SharedDTO: the namespace NetExamCDB.SharedDTO.Transfer,
// which 005's QuestionFacade imports without using any of its types; this type only lets the namespace exist.
namespace NetExamCDB.SharedDTO.Transfer
{
    internal static class TransferNamespace
    {
    }
}
