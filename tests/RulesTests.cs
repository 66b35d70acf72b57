/*
 * Checks two helpers directly: the top panel controller's state after each button press, flattened
 * to one string by State, and the stream helper's copy counts against a stream that returns short
 * reads.
 */
using System;
using System.IO;
using System.Linq;
using MemFS;
using Xunit;

namespace CutChecker.Tests
{
	/// <summary>
	/// Rules the app's jobs rest on that the end-to-end tests do not reach.
	/// </summary>
	public class RulesTests
	{
		/// <summary>
		/// Lists the open lists, then category/instrument sprite, then "button" if the instrument
		/// button shows, e.g. "categories butImage/noImage".
		/// </summary>
		private static string State(TopPanelController controller)
		{
			return (controller.categoryPanelActive ? "categories " : string.Empty) + (controller.intsrumentPanelActive ? "instruments " : string.Empty)
				+ controller.categorySpriteType + "/" + controller.instrumentSpriteType + (controller.InstrumentButtonActive ? " button" : string.Empty);
		}

		[Fact]
		public void TopPanelKeepsAtMostOneListOpenAndOpensInstrumentsOnlyFromACategory()
		{
			var controller = new TopPanelController();
			Assert.Equal("noImage/noImage", State(controller));
			// Instruments open only from an open category list; xUnit's Throws requires exactly
			// Exception, not a subclass.
			Assert.Throws<Exception>(() => controller.SubCategoryPanelPressed());
			controller.Reset();
			controller.CategoryPanelPressed();
			Assert.Equal("categories butImage/noImage", State(controller));
			controller.SubCategoryPanelPressed();
			// Opening instruments closes categories and shows the instrument button, which stays
			// until Reset.
			Assert.Equal("instruments noImage/butImage button", State(controller));
			Assert.Throws<Exception>(() => controller.SubCategoryPanelPressed());
			controller.CategoryPanelPressed();
			Assert.Equal("categories butImage/noImage button", State(controller));
			controller.InstrumentPanelPressed();
			Assert.Equal("instruments noImage/butImage button", State(controller));
			// Pressing the open list's button again closes it.
			controller.InstrumentPanelPressed();
			Assert.Equal("noImage/noImage button", State(controller));
			controller.CategoryPanelPressed();
			controller.CategoryPanelPressed();
			Assert.Equal("noImage/noImage button", State(controller));
			controller.InstrumentPanelPressed();
			// The Android instrument button closes the instrument list opened just before.
			controller.AndroidPressedInstumentButton();
			Assert.Equal("noImage/noImage button", State(controller));
			controller.Reset();
			Assert.Equal("noImage/noImage", State(controller));
		}

		[Fact]
		public void StreamHelperCopiesAllOrTheAskedLengthWhateverEachReadReturns()
		{
			var helper = new StreamHelper(4);
			var whole = new MemoryStream();
			// With a four-byte buffer each read yields at most three bytes, yet all ten are
			// copied; with a length of four, exactly four are copied.
			Assert.Equal(10, helper.CopyFromStreamToStream(new TrickleStream(), whole));
			Assert.Equal(Enumerable.Range(0, 10).Select(i => (byte)i), whole.ToArray());

			var part = new MemoryStream();
			Assert.Equal(4, helper.CopyFromStreamToStream(new TrickleStream(), part, 4));
			Assert.Equal(new byte[] { 0, 1, 2, 3 }, part.ToArray());
			Assert.Throws<ArgumentOutOfRangeException>(() => new StreamHelper(0));
		}

		/// <summary>
		/// Ten bytes, handed out at most three a read.
		/// </summary>
		private class TrickleStream : MemoryStream
		{
			public TrickleStream() : base(Enumerable.Range(0, 10).Select(i => (byte)i).ToArray())
			{
			}

			/// <summary>
			/// Caps every read at three bytes, so successive four-byte requests return 3, 3, 3, 1,
			/// then 0.
			/// </summary>
			public override int Read(byte[] buffer, int offset, int count)
			{
				return base.Read(buffer, offset, Math.Min(count, 3));
			}
		}
	}
}
