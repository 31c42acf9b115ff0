/*
 * Wraps a growable clip list so it serializes as a plain JSON array under clips, while addClip
 * appends one clip at a time.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NorvaVan.Utilities
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Clips
    {
        List<Clip> m_clipList;

        [JsonProperty]
        public Clip[] clips
        {
            get
            {
                // ToArray returns a copy, so editing the returned array leaves the list unchanged.
                return m_clipList.ToArray();
            }
            set
            {
                try{
                    // A null array makes the List constructor throw; the catch then keeps the
                    // previous list.
                    m_clipList = new List<Clip>(value);
                }
                catch(System.Exception)
                {
                    // this is because of error in desktop script ... clip_id or timestamp is lost from server
                }
            }
        }

        public Clips()
        {
            m_clipList = new List<Clip>();
        }

        public void addClip(Clip clip)
        {
            m_clipList.Add(clip);
        }
    }
}
