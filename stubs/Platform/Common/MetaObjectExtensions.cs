// Stand-in for the platform's meta-object helpers (Pridavex.AppFoundation.Common): finding a meta-object of
// a screen by name, and a field of a meta-object by name and type.
using Pridavex.Model.Interaction;

namespace Pridavex.AppFoundation.Common
{
    public static class AbstractMetaObjectCollectionExtensions
    {
        public static MetaObjectType Find(this MetaObjectCollection metaObjects, string name)
        {
            return metaObjects.Find(name);
        }
    }

    public static class MetaobjectExtensions
    {
        public static T Find<T>(this MetaObjectType metaObject, string name) where T : class
        {
            return metaObject.Find<T>(name);
        }
    }
}
