/*
 * Lays out a small GUI panel through the host and checks where presses land, together with the
 * Rect helper methods. The panel is rendered from a MonoBehaviour's OnGUI, and the host clicks at
 * chosen points. Each click is checked against the element whose area it falls in.
 */
using System;
using System.Collections.Generic;
using Game;
using Lanvivia;
using Lanvivia.Gui;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs whatever action is assigned to onGui during each OnGUI pass.
    /// </summary>
    public class Panel : MonoBehaviour
    {
        public Action onGui;

        private void OnGUI()
        {
            onGui();
        }
    }

    public class GuiTests : HostTest
    {
        [Fact]
        public void PanelsLayOutInTheirAreaAndReportPressesAndChanges()
        {
            StartScene<GameInitialiser>();
            var events = new List<string>();
            // The change callback belongs to the whole group and fires after a child reports a new
            // value.
            var panel = new GuiElementVerticalGroup(new GuiFormat(GUIContent.none, GUI.skin.box, new GuiPadding(4, 4, 4, 4)), () => events.Add("changed"));
            GuiElementLabel.Create(panel, "Title");
            GuiElementHorizontalGroup row = GuiElementHorizontalGroup.Create(panel);
            GuiElementButton button = GuiElementButton.Create(row, new GuiFormat("OK", null, GuiPadding.zero, GuiAlignment.FixedWidth(60)), () => events.Add("pressed"));
            GuiElementSpacing.Create(row, 8);
            GuiElementToggle.Create(row, "Sound", false, value => events.Add("sound " + value));
            var area = new Rect(10, 20, 300, 200);
            Rect bounds = default(Rect);
            new GameObject("Panel").AddComponent<Panel>().onGui = () =>
            {
                // Bounds are worked out from the area's position and size on each pass, before the
                // panel is drawn into the same area.
                bounds = panel.CalculateBounds(new GuiPositioning(area.position, area.size));
                panel.Render(area);
            };

            // Each character is 5 wide and a line 10 high; the row sits under the title, within
            // the padding, and the toggle takes the rest of its width.
            Host.Step();
            // The height is 4 padding plus a 10-high title plus a 10-high row plus 4 padding,
            // which gives 28. The width is the full area.
            Assert.Equal(new Rect(10, 20, 300, 28), bounds);
            // The row spans y 34 to 44 and the button spans x 14 to 74, so (40, 39) presses it.
            Host.Click(new Vector2(40, 39));
            Host.Step();
            Assert.Equal(new[] { "pressed" }, events);
            // The toggle starts at x 14 + 60 + 8 = 82, so x 300 hits it. It reports the new value
            // and then the group reports the change.
            Host.Click(new Vector2(300, 39));
            Host.Step(2);
            Assert.Equal(new[] { "pressed", "sound True", "changed" }, events);

            // x 79 falls in the 8-wide gap between 74 and 82, and y 30 in the next click is on the
            // title, so neither adds an event.
            Host.Click(new Vector2(79, 39));
            Host.Step();
            Host.Click(new Vector2(40, 30));
            Host.Step();
            button.enabled = false;
            // A disabled button ignores a click inside its area.
            Host.Click(new Vector2(40, 39));
            Host.Step();
            Assert.Equal(3, events.Count);
        }

        [Fact]
        public void RectanglesCombineIntersectGrowMoveAndBlend()
        {
            StartScene<GameInitialiser>();
            var square = new Rect(0, 0, 2, 2);
            Rect overlap;

            Assert.Equal(new Rect(0, 0, 4, 4), square.Union(new Rect(1, 1, 3, 3)));
            Assert.True(square.Intersect(new Rect(1, 1, 3, 3), out overlap));
            Assert.Equal(new Rect(1, 1, 1, 1), overlap);
            // Rectangles that only share an edge still count as intersecting, with a zero-width
            // overlap.
            Assert.True(square.Intersect(new Rect(2, 0, 2, 2), out overlap));
            Assert.Equal(0f, overlap.width);
            Assert.False(square.Intersect(new Rect(3, 0, 2, 2), out overlap));
            // Growing (0, 0, 1, 1) to take in (3, -1) stretches x to 0..3 and y to -1..1, which
            // gives (0, -1, 3, 2).
            Assert.Equal(new Rect(0, -1, 3, 2), new Rect(0, 0, 1, 1).AddPoint(new Vector2(3, -1)));
            Assert.Equal(new Rect(4, 1, 2, 2), new Rect(1, 1, 2, 2).Offset(new Vector2(3, 0)));
            // A negative size is flipped: x runs from 6 to 10 and y from 14 to 20.
            Assert.Equal(new Rect(6, 14, 4, 6), new Rect(10, 20, -4, -6).NonInverted());
            Assert.Equal(new Rect(5, 0, 10, 10), RectHelper.Lerp(new Rect(0, 0, 10, 10), new Rect(10, 0, 10, 10), 0.5f));
            // A blend factor of 2 is clamped, so the result is the end rectangle.
            Assert.Equal(new Rect(10, 0, 10, 10), RectHelper.Lerp(new Rect(0, 0, 10, 10), new Rect(10, 0, 10, 10), 2f));
        }
    }
}
