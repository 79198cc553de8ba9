using Jalmeria.UI.VillagerUI;

namespace Jalmeria.UI.Window
{
    /// <summary>
    /// Window with the details of the selected villager: portrait, name, skills and traits.
    /// </summary>
    public class CharacterWindow : Window
    {
        public CharacterDetails characterDetails;

        private void OnEnable()
        {
            characterDetails.SetData(VillagerSelector.Instance.SelectedVillager);
        }
    }
}
