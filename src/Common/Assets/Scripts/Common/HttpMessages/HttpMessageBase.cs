/*
 * Root type whose subclasses each name their server page through PageName.
 */
namespace Common.Assets.Scripts.Common.HttpMessages
{
    public abstract class HttpMessageBase
    {
        public abstract string PageName { get; }
    }

}
