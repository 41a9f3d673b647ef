/*
 * Declares an internal class whose one private method is empty.
 */
namespace ZensaRix.Assets
{
    class Dummy
    {
        void DummyFunctionToMakeSureReferencesGetCopiedProperly_DO_NOT_DELETE_THIS_CODE()
        {
        }
    }

}
