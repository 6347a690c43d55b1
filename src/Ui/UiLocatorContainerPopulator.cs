using Lanvivia.Collections.Generic;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Groups the scroll view locators under its object, such as those of cells made from data, so
    /// that their ids are looked up apart from other groups.
    /// </summary>
    public class UiLocatorContainerPopulator : UnityBehaviour
    {
        public Dictionary<string, IUiLocator> GetLocators()
        {
            var locators = new Dictionary<string, IUiLocator>();

            foreach (ScrollViewLocator locator in GetComponentsInChildren<ScrollViewLocator>(true))
                locators[locator.Id] = locator;

            return locators;
        }
    }
}
