/// <summary>
/// Integer values for the animator: the first eight go in its Direction parameter, ATTACK_* go in
/// attack and later idle, and TRANSFORM is the idle value after transforming.
/// </summary>
public class AnimationTransitions
{
	public const int WALK_FORWARD_IDLE = 0;
	public const int WALK_FORWARD_IDLE_BACKWARD = 1;
	public const int IDLE_FORWARD_WALK_FORWARD = 2;
	public const int IDLE_FORWARD_IDLE_BACKWARD = 3;
	public const int IDLE_BACKWARD_IDLE_FORWARD = 4;
	public const int IDLE_BACKWARD_WALK_BACKWARD = 5;
	public const int WALK_BACKWARD_IDLE = 6;
	public const int WALK_BACKWARD_IDLE_FORWARD = 7;
	
	public const int ATTACK_LEFT = 1;
	public const int ATTACK_RIGHT = 2;
	public const int ATTACK_DOWN = 3;
	public const int ATTACK_UP = 4;

	public const int TRANSFORM = 5;
}
