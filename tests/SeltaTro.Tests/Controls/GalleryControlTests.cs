/*
 * Checks GalleryControl's paging and tap handling by calling its mouse handlers at fixed points.
 * Items fill pages of Rows × Columns slots, and the arrow strips change page only within range.
 * ItemClicked fires only when press and release land on the same non-spacer tile.
 */
using System.Collections.Generic;
using System.Drawing;
using SeltaTro.Controls;
using Xunit;

namespace SeltaTro.Tests.Controls
{
    public class GalleryControlTests
    {
        // 640x400, 2 rows of 3 between the 64-pixel arrow strips: tiles are 165x194, slot 0 at
        // (68, 4), slot 5 (second row, third column) at (406, 202).
        static readonly Point Slot0 = new Point(150, 100), Slot5 = new Point(490, 300), RightArrow = new Point(620, 200), LeftArrow = new Point(20, 200);

        [Fact]
        public void PagesRowsTimesColumnsAndReportsTheTappedItem()
        {
            using (var gallery = new GalleryControl { Rows = 2, Columns = 3, Size = new Size(640, 400) })
            {
                // Eight items over six slots a page: items 0-5 fill page 0, and items 6 and 7 take
                // slots 0 and 1 of page 1.
                for (int i = 0; i < 8; i++)
                    gallery.AddItem("Item " + i, null, i);
                var clicked = new List<object>();
                int pageChanges = 0;
                gallery.ItemClicked += (s, item) => clicked.Add(item.Value);
                gallery.PageChanged += s => pageChanges++;

                Touch.Tap(gallery, Slot0);
                Touch.Tap(gallery, Slot5);
                Touch.Tap(gallery, LeftArrow);          // disabled on the first page
                Touch.Tap(gallery, RightArrow);
                Touch.Tap(gallery, Slot0);
                Touch.Tap(gallery, Slot5);               // empty slot on the last page
                Touch.Tap(gallery, RightArrow);          // no page after the last

                // Expected trace: Slot0 and Slot5 give 0 and 5, and the left arrow does nothing.
                // The right arrow moves to page 1 (one PageChanged), and Slot0 there gives 6. The
                // empty Slot5 and the last right arrow add nothing.
                Assert.Equal(new object[] { 0, 5, 6 }, clicked.ToArray());
                Assert.Equal(1, gallery.SelectedPage);
                Assert.Equal(1, pageChanges);
            }
        }

        [Fact]
        public void SpacersAndReleasesOffTheTileAreNotClicks()
        {
            using (var gallery = new GalleryControl { Rows = 1, Columns = 2, Size = new Size(400, 200) })
            {
                gallery.Items.Add(new GalleryItem { IsSpacer = true });
                gallery.AddItem("B", null, "b");
                var clicked = new List<object>();
                gallery.ItemClicked += (s, item) => clicked.Add(item.Value);

                // Tapping the spacer in the left tile raises nothing, and pressing on B then
                // releasing on the spacer raises nothing either; only the full tap on B counts.
                Touch.Tap(gallery, new Point(100, 100));
                Touch.Press(gallery, "OnMouseDown", new Point(300, 100));
                Touch.Press(gallery, "OnMouseUp", new Point(100, 100));
                Touch.Tap(gallery, new Point(300, 100));

                Assert.Equal(new object[] { "b" }, clicked.ToArray());
            }
        }
    }
}
