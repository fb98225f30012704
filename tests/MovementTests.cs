using UnityEngine;
using Xunit;

public class MovementTests
{
    [Fact]
    public void HoldingRightOnTheGroundMovesThePlayerRight()
    {
        Engine.loader = _ =>
        {
            var ground = new GameObject("Ground") { layer = 6 };
            ground.AddComponent<BoxCollider2D>().size = new Vector2(40, 1);
            var player = new GameObject("Player") { tag = "Player" };
            player.transform.position = new Vector3(0, 1);
            player.AddComponent<Rigidbody2D>();
            player.AddComponent<BoxCollider2D>();
            var feet = new GameObject("GroundCheck");
            feet.transform.parent = player.transform;
            feet.transform.localPosition = new Vector3(0, -0.55f);
            var m = player.AddComponent<Movement>();
            (m.speed, m.ground, m.ground_check, m.check_ground_radius) = (5, 1 << 6, feet.transform, 0.2f);
            m.animator = player.AddComponent<Animator>();
            m.attack_position_hor = m.attack_position_up = m.attack_position_down = player.transform;
        };
        Engine.Load("Test");
        var rb = GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody2D>();
        Input.Hold(new[] { KeyCode.RightArrow });
        for (int i = 0; i < 30; i++)
            Engine.Frame();
        Assert.Equal(5, rb.velocity.x);
        Assert.True(rb.position.x > 2);
    }
}
