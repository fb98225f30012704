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

    [Fact]
    public void FlyerWaitsThenChasesOverTheWall()
    {
        Level();
        var flyer = Game.Find("Flyer");
        Game.Run(100);
        Assert.Equal(-17, flyer.transform.position.x);
        Game.Run(30, KeyCode.LeftArrow);
        float over_wall = 9;
        for (int i = 0; i < 200 && Vector2.Distance(flyer.transform.position, player.transform.position) > 1.5f; i++)
        {
            Game.Run(1);
            if (flyer.transform.position.x > -7 && flyer.transform.position.x < -6)
                over_wall = System.Math.Min(over_wall, flyer.transform.position.y);
        }
        Assert.True(Vector2.Distance(flyer.transform.position, player.transform.position) <= 1.5f);
        Assert.True(over_wall > 3.5f, "a straight line would cross the wall at y 1.6");
    }

    [Fact]
    public void SeekerFailsToATargetClosedInByWalls()
    {
        Level();
        var seeker = Game.Find("Flyer").GetComponent<Pathfinding.Seeker>();
        Pathfinding.Path path = null;
        foreach (var (x, y) in new[] { (29, 10), (31, 10), (30, 9), (30, 11), (29, 9), (29, 11), (31, 9), (31, 11) })
            new GameObject("Cage").AddComponent<BoxCollider2D>().transform.position = new Vector3(x + 0.5f, y + 0.5f);
        seeker.StartPath(new Vector3(-20, 5), new Vector3(30.5f, 10.5f), p => path = p);
        Assert.True(path.error);
    }
}
