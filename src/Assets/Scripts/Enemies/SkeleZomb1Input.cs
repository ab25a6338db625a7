/*
 * The zombie's input is worked out once per frame and handed to PlatformerEnemy.Input. The zombie
 * turns toward the player only outside a dead zone. Vertical distance chooses between jumping,
 * dropping and attacking, but only while the zombie is grounded. An attack animation or a pause
 * then overrides the result. It also copies the player's damage value onto its body whenever that
 * value changes.
 */
using UnityEngine;
using EZObjectPools;

// The skeleton zombie's brain, on the "Skele..." pools the coffin spawners hand out: it walks its PlatformerEnemy
// toward the player, attacks her when she is near and level with it, jumps up after her when she stands above it,
// and drops through the platform it stands on when she is below.
[RequireComponent(typeof(PlatformerEnemy))]
public class SkeleZomb1Input : MonoBehaviour {

    [SerializeField] private GameObject m_Player;
    [SerializeField] private float m_Start_Dir = 0.0f;
    [SerializeField] private float m_Turn_Distance_X = 1.0f;
    [SerializeField] private float m_Attack_Distance_X = 2.0f;
    [SerializeField] private float m_Attack_Cooldown_Time = 2.0f;
    [SerializeField] private float m_Level_Distance_Y = 1.6f;

    private PlatformerEnemy m_Character;
    private Platformer m_PlayerScript;
    private float dir;
    private float attkCoolDown = 0.0f;
    private int lastPlayerDmg = 1;

    void Start() {
        m_Character = GetComponent<PlatformerEnemy>();
        m_PlayerScript = m_Player.GetComponent<Platformer>();
        // When setPlayer has already run, dir is nonzero and the zombie keeps facing the player.
        if (dir == 0.0f) {
            dir = m_Start_Dir;
        }
    }

    void Update() {
        EZObjectPool.UpdateDeltas(Time.deltaTime);

        // lastPlayerDmg starts at 1, so the body is updated on the first frame where the player's
        // damage differs from 1.
        if (m_PlayerScript.getDamage() != lastPlayerDmg) {
            lastPlayerDmg = m_PlayerScript.getDamage();
            m_Character.setDamage(lastPlayerDmg);
        }

        float _xPlrPos = m_Player.transform.position.x;
        float _yPlrPos = m_Player.transform.position.y;

        // There is a dead zone of m_Turn_Distance_X on each side. With the player at x 5 and a
        // distance of 1, the zombie turns right below 4, turns left above 6, and keeps its current
        // direction in between.
        if (transform.position.x < _xPlrPos - m_Turn_Distance_X) {
            dir = 1.0f;
        }
        else if (transform.position.x > _xPlrPos + m_Turn_Distance_X) {
            dir = -1.0f;
        }

        Vector2 _dirVec = new Vector2(dir, 0.0f);
        bool _jump = false;
        bool _attk = false;

        if (m_Character.isGrounded()) {
            if (_yPlrPos > transform.position.y + m_Level_Distance_Y) {
                // The zombie jumps after the player only once she is standing on the ground, not
                // while she is still in the air.
                _jump = m_PlayerScript.onGround();
            }
            else if (_yPlrPos < transform.position.y - m_Level_Distance_Y) {
                // Dropping down works only from a jump-through platform. The jump is sent with a
                // downward vector and no sideways motion.
                if (m_Character.onJumpThrough()) {
                    _jump = true;
                    _dirVec = new Vector2(0.0f, -1.0f);
                }
            }
            else if (Mathf.Abs(_xPlrPos - transform.position.x) <= m_Attack_Distance_X && attkCoolDown <= 0.0f) {
                _attk = true;
                attkCoolDown = m_Attack_Cooldown_Time;
            }
        }

        // The zombie stands still while an attack animation plays.
        if (m_Character.checkAnimTag("atk")) {
            _dirVec = Vector2.zero;
        }

        if (EZObjectPool.isPaused() || EZObjectPool.isCutscene() || EZObjectPool.isEnemyPaused()) {
            _dirVec = Vector2.zero;
            _jump = false;
            _attk = false;
        }

        m_Character.Input(_dirVec, _jump, _attk);

        // The cooldown falls by the pool's delta after the input is sent, so a 2.0 cooldown takes
        // two seconds of pooled time to clear.
        attkCoolDown = Mathf.Max(0.0f, attkCoolDown - 1.0f * EZObjectPool.getObjDelta());
    }

    public void setPlayer(GameObject _player) {
        m_Player = _player;
        m_PlayerScript = m_Player.GetComponent<Platformer>();

        // If the zombie and the player are at the same x, the zombie faces left.
        if (transform.position.x < m_Player.transform.position.x) {
            dir = 1.0f;
        }
        else {
            dir = -1.0f;
        }
    }
}
