using System.Linq;
using UnityEngine;
using Xunit;

// Init keeps its state in static fields: one scene for the whole run, built as the host builds it.
public class GameTests
{
    private const float frame = 1f / 30f;
    static readonly string firstScore;
    static readonly string firstBest;

    static GameTests()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("Init").AddComponent<Init>();
        Frames(1);
        firstScore = Digits(4.4f);
        firstBest = Digits(4.75f);
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            GameObject.Frame(frame);
        }
    }

    // The three digits shown at that height, as numbers: the score at 4.4, the best at 4.75
    static string Digits(float y)
    {
        return string.Concat(new[] { "c2", "c1", "c0" }.Select(name => GameObject.scene.First(go => go.name == name && go.transform.position.y == y))
                                                     .Select(go => Init.LstCif.IndexOf(go.GetComponent<SpriteRenderer>().sprite.texture.png)));
    }

    [Fact]
    public void StartBuildsTheScene()
    {
        Assert.Equal("000", firstScore);
        Assert.Equal("100", firstBest);
        foreach (string name in new[] { "backspace", "question", "refr", "u", "r", "l", "d" })
        {
            Assert.NotNull(GameObject.Find(name).GetComponent<BoxCollider>());
        }
    }
}
