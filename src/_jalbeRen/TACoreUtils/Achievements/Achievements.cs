/*
 * Identifiers for the game's achievements, one member each. Members have no explicit values, so
 * each one's number follows declaration order from zero; inserting, removing or reordering a
 * member changes the numbers of all members after it.
 */
namespace _jalbeRen.TACoreUtils.Achievements
{
	public enum Achievements
	{
		Change,
		Loneliness,
		Trust,
		Solve,
		Contact,
		Hope,
		HappyBirthday,
		WishComesTrue,
		MrFox,
		HowThoughtfulOfYou,
		DontRainOnMyParade,
		HairStylist,
		FirstToy,
		ToyStory,
		Crafty,
		PlayWithMeForeverAndEver,
		SoMuchRoomForActivities,
		ArtistInTheMaking,
		TopChef,
		RecipeBook,
		HealthyAppetite,
		BadDiet,
		Survivalist,
		FishingRookie,
		EveryoneNeedsAHobby,
		SunkenTreasure,
		Hoarder,
		Workaholic,
		WorkingNineToFive,
		Bookworm,
		LateNight,
		TopOfTheClass,
		DearDiary,
		WhatDidTheFoxSay,
		ThatsGotToBeAWorldRecord,
		TimeFlies,
		Fancy
	}
}
