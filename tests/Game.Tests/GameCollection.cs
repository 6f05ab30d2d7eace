using Xunit;

// The Unity stand-in and the network client are static, so every test class joins this one
// collection ([Collection("Game")]) and no two tests run at once.
[CollectionDefinition("Game")]
public class GameCollection
{
}
