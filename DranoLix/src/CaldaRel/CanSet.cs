/*
 * Pairs a Head with an InsertByte, which it keeps under the name fillWord.
 */
namespace CaldaRel
{
    public struct CanSet
    {
        public Head head;

        public InsertByte fillWord;

        public CanSet(Head head, InsertByte fillWord)
        {
            this.head = head;
            this.fillWord = fillWord;
        }
    }
}
