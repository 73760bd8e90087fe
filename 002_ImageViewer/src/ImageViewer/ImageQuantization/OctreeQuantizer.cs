using System;
using System.Collections.Generic;
using System.Drawing;

namespace ImageQuantization {
	/// <summary>
	/// Octree colour quantization: each level of the tree splits the colour cube in eight by one
	/// bit of red, green and blue, and colours end in leaves. While there are more leaves than
	/// allowed colours, the deepest node with children, the one that the fewest pixels went
	/// through, is folded into a single leaf holding the sum of its children. Each leaf gives one
	/// palette entry, the mean of its pixels.
	/// </summary>
	public class OctreeQuantizer : Quantizer {

		readonly int _maxColors;
		readonly int _maxColorBits;
		readonly Node _root;
		// Nodes with children, per level, so that the deepest can be folded first.
		readonly List<Node>[] _reducible;
		int _leafCount;

		/// <summary>
		/// Creates a quantizer giving at most <paramref name="maxColors"/> colours (1 to 255, one
		/// entry is kept for transparency), looking at the first <paramref name="maxColorBits"/>
		/// bits (1 to 8) of each channel.
		/// </summary>
		public OctreeQuantizer(int maxColors, int maxColorBits) {
			_maxColors = maxColors;
			_maxColorBits = maxColorBits;
			_reducible = new List<Node>[maxColorBits];
			for(int i = 0; i < maxColorBits; i++)
				_reducible[i] = new List<Node>();
			_root = NewNode(0);
		}

		protected override void AddColor(int argb) {
			int r = (argb >> 16) & 0xFF, g = (argb >> 8) & 0xFF, b = argb & 0xFF;
			Node node = _root;
			for(int level = 0; !node.IsLeaf; level++) {
				node.Weight++;
				int index = ChildIndex(r, g, b, level);
				if(node.Children[index] == null)
					node.Children[index] = NewNode(level + 1);
				node = node.Children[index];
			}
			node.PixelCount++;
			node.Red += r;
			node.Green += g;
			node.Blue += b;

			while(_leafCount > _maxColors)
				Reduce();
		}

		protected override Color[] GetPalette() {
			var colors = new List<Color>(_leafCount);
			CollectLeaves(_root, colors);
			return colors.ToArray();
		}

		protected override byte QuantizePixel(int argb) {
			int r = (argb >> 16) & 0xFF, g = (argb >> 8) & 0xFF, b = argb & 0xFF;
			Node node = _root;
			for(int level = 0; !node.IsLeaf; level++)
				node = node.Children[ChildIndex(r, g, b, level)];
			return (byte) node.PaletteIndex;
		}

		/// <summary>
		/// Index (0..7) of the child that holds the colour at this level: one bit of each channel,
		/// the highest bit at level 0.
		/// </summary>
		static int ChildIndex(int r, int g, int b, int level) {
			int shift = 7 - level;
			return (((r >> shift) & 1) << 2) | (((g >> shift) & 1) << 1) | ((b >> shift) & 1);
		}

		Node NewNode(int level) {
			var node = new Node();
			if(level == _maxColorBits) {
				_leafCount++;
			} else {
				node.Children = new Node[8];
				_reducible[level].Add(node);
			}
			return node;
		}

		/// <summary>
		/// Folds the children of the deepest node that has some into that node, which becomes a
		/// leaf. All its children are leaves, since deeper nodes with children would come first.
		/// </summary>
		void Reduce() {
			int level = _maxColorBits - 1;
			while(level > 0 && _reducible[level].Count == 0)
				level--;
			// The node that the fewest pixels went through is folded, so rare colours merge
			// before common ones.
			List<Node> list = _reducible[level];
			int lightest = 0;
			for(int i = 1; i < list.Count; i++)
				if(list[i].Weight < list[lightest].Weight)
					lightest = i;
			Node node = list[lightest];
			list[lightest] = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);

			int children = 0;
			foreach(Node child in node.Children) {
				if(child == null)
					continue;
				node.PixelCount += child.PixelCount;
				node.Red += child.Red;
				node.Green += child.Green;
				node.Blue += child.Blue;
				children++;
			}
			node.Children = null;
			_leafCount -= children - 1;
		}

		void CollectLeaves(Node node, List<Color> colors) {
			if(node.IsLeaf) {
				node.PaletteIndex = colors.Count;
				colors.Add(Color.FromArgb(
					(int) (node.Red / node.PixelCount),
					(int) (node.Green / node.PixelCount),
					(int) (node.Blue / node.PixelCount)));
				return;
			}
			foreach(Node child in node.Children)
				if(child != null)
					CollectLeaves(child, colors);
		}

		class Node {
			/// <summary>Eight sub-cubes, or null for a leaf.</summary>
			public Node[] Children;
			public int PixelCount;
			/// <summary>Pixels that went through this node while it had children.</summary>
			public int Weight;
			public long Red, Green, Blue;
			public int PaletteIndex;

			public bool IsLeaf => Children == null;
		}
	}
}
