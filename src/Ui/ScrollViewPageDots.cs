/*
 * Keeps one clone of a hidden template Image per page of a ScrollViewPageSnap, under the
 * template's parent. Update polls the page count, adds or destroys clones to match, and recolours
 * every dot when the active page changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Lanvivia.Collections.Generic;

namespace Lanvivia.Ui
{
	public class ScrollViewPageDots : UnityBehaviour
	{
		[SerializeField]
		private ScrollViewPageSnap scrollView = null;
		[SerializeField]
		private Image dot = null;

		[SerializeField]
		private Color activeColour;
		[SerializeField]
		private Color inactiveColour;

		private List<Image> dotList;
		private int activePage;

		public override void Awake()
		{
			base.Awake();

			dotList = new List<Image>();
			dot.gameObject.SetActive(false);
		}

		public int DotCount { get { return dotList.Count; } }

		private void SetDotColour(Image pageDot, int index)
		{
			pageDot.color = (index == activePage) ? activeColour : inactiveColour;
		}

		private void Update()
		{
			var pageCount = scrollView.PageCount;
			var dotCount = DotCount;

			// New dots get their colour as they are created, because the recolour pass below runs
			// only when the active page changes.
			for (int i = dotCount; i < pageCount; ++i)
			{
				var newDot = Instantiate(dot);

				newDot.transform.SetParent(dot.transform.parent, false);
				newDot.gameObject.SetActive(true);
				dotList.Add(newDot);

				SetDotColour(newDot, i);
			}

			if (dotCount > pageCount)
			{
				// Dots past the page count are destroyed first and then removed from the list, so
				// the list indices stay in step with page indices.
				for (int i = pageCount; i < dotCount; ++i)
				{
					Destroy(dotList[i].gameObject);
				}

				var extraPages = dotCount - pageCount;
				dotList.RemoveRange(pageCount, extraPages);
			}

			if (activePage != scrollView.ActivePage)
			{
				activePage = scrollView.ActivePage;

				for (int i = 0; i < DotCount; ++i)
				{
					SetDotColour(dotList[i], i);
				}
			}
		}
	}
}
