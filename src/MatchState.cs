/// <summary>
/// Bit values where HasSymbolAndMatch is HasSymbol | HasMatch, that is 1 | 2 = 3.
/// </summary>
enum MatchState
{
    HasSymbol = 1,
    HasMatch = 2,
    HasSymbolAndMatch = HasSymbol | HasMatch,
}
