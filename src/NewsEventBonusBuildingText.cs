/*
 * On each enable, fills the attached Text with the localized bonus-building description,
 * preferring the active event over the available one.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

[RequireComponent(typeof(Text))]
public class NewsEventBonusBuildingText : MonoBehaviour
{
	[Inject]
	NewsEventRunner NewsRunner;

	[Inject]
	LocalizationService Localization;

	protected void OnEnable()
	{
		NewsEvent eventToDisplay = NewsRunner.ActiveNewsEvent.Value.NewsType == NewsEventType.BonusBuilding
			? NewsRunner.ActiveNewsEvent.Value
			: NewsRunner.AvailableNewsEvent.Value;

		// The building name comes from the runner, not from the chosen event; only the multiplier
		// is read from the event.
		GetComponent<Text>().text = Localization.Text("Event.BonusBuilding.Desc", Localization.Text("businessName." + NewsRunner.BonusBuildingOrUnusedBuilding), eventToDisplay.BonusBuildingMultiplier);
	}
}
