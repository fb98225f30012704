using UnityEngine;
using Xunit;

/// <summary>Each job of the game, played through the example's scenes.</summary>
public class GameTests
{
    static GameObject player => GameObject.FindGameObjectWithTag("Player");
    static Rigidbody2D body => player.GetComponent<Rigidbody2D>();
    static int health => player.GetComponent<Vita>().health;

    static GameObject Level(float x = 0, float y = 0.5f)
    {
        Game.Load("SampleScene");
        AudioSource.played.Clear();
        player.transform.position = new Vector3(x, y);
        Game.Run(2);
        return player;
    }

    [Fact]
    public void WalkSetsSpeedFlipsAndKeepsItsVelocityByAWall()
    {
        Level();
        Game.Run(20, KeyCode.RightArrow);
        Assert.Equal(5, body.velocity.x);
        Game.Run(2, KeyCode.LeftArrow);
        Assert.Equal((-5, -1f), (body.velocity.x, player.transform.localScale.x));
        Level(-4.8f);
        Game.Run(4, KeyCode.LeftArrow);
        Game.Run(1);
        Assert.Equal(-5, body.velocity.x);
        Game.Run(20);
        Assert.Equal(-5.6f, player.transform.position.x, 1);
    }
}
