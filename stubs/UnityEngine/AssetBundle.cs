// Stand-in for UnityEngine.AssetBundle: a downloaded bundle of assets. This engine builds no bundle
// files, so a bundle holds the assets it was created with.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly List<Object> m_Assets = new List<Object>();

        internal AssetBundle(IEnumerable<Object> _Assets)
        {
            m_Assets.AddRange(_Assets);
        }

        public Object[] LoadAllAssets()
        {
            return m_Assets.ToArray();
        }
    }
}
