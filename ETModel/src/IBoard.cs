/*
 * Internal contract for setting and reading a text value.
 */
namespace ETModel
{
    internal interface IBoard
    {
        void SetText(string str);
        string GetText();
    }
}
