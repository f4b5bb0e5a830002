using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game code that rests on the stand-in engine's camera and vector math.
    /// </summary>
    public class EngineMathTests
    {
        /// <summary>
        /// A tap on a chip stack, traced as BlackjackBaseDealerAnimator does: the UI point goes to the
        /// screen through the orthographic UI camera, then IntersectionMathUtils casts the table
        /// camera's ray through that pixel and tests it against the stack's capsule. The table camera
        /// is turned to look along +x, so the screen's right side is world -z (Unity's left-handed
        /// rotation) and the mirrored tap misses.
        /// </summary>
        [Fact]
        public void TapOnChipStackHitsOnlyThroughTheMatchingPixel()
        {
            GameObject uiObject = new GameObject("UICamera");
            GameObject tableObject = new GameObject("TableCamera");
            try
            {
                Camera ui = uiObject.AddComponent<Camera>();
                ui.orthographic = true;
                ui.orthographicSize = 360f;
                tableObject.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                Camera table = tableObject.AddComponent<Camera>();
                // 10 units ahead, 1 unit right of the view axis, 2 to 3 units up (60 degree view, 1280x720).
                IntersectionMathUtils.Capsule stack = new IntersectionMathUtils.Capsule(new Vector3(10f, 2f, -1f), new Vector3(10f, 3f, -1f), 0.4f);

                Vector3 pixel = ui.WorldToScreenPoint(new Vector3(62.35f, 155.88f, 0f));
                Vector3 mirrored = ui.WorldToScreenPoint(new Vector3(-62.35f, 155.88f, 0f));

                Assert.Equal(702.35f, pixel.x, 2);
                Assert.Equal(515.88f, pixel.y, 2);
                Assert.True(IntersectionMathUtils.TestLineCapsuleIntersection(IntersectionMathUtils.CameraLine(table, pixel), stack));
                Assert.False(IntersectionMathUtils.TestLineCapsuleIntersection(IntersectionMathUtils.CameraLine(table, mirrored), stack));
            }
            finally
            {
                Object.DestroyImmediate(uiObject);
                Object.DestroyImmediate(tableObject);
            }
        }
    }
}
