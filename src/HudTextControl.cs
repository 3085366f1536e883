/*
 * Spawn reparents the label under GameManager.instance.ui_hudtext, chooses its motion and colour
 * by AttackType, then sets its text from damage. Both motion paths schedule a despawn back to the
 * Effect pool, so the object returns to the pool without the caller releasing it.
 */
using UnityEngine;
using DG.Tweening;

public class HudTextControl : MonoBehaviour {

    /// <summary>
    /// 전투데미지
    /// </summary>
    public enum AttackType
    {
        Normal,
        Critical,
        Damage,// 피격시
        CriDamage,
        Block,
        Dodged,
        Heal,
        Skill,
        Condition
    }

    /// <summary>
    /// damage 음수로 보낼경우 텍스트 바꼈음!
    /// </summary>
    public void Spawn(int damage,Vector3 pos,AttackType type,float scale = 1f)
    {
        transform.parent = GameManager.instance.ui_hudtext.transform;

        // These five types pop in place without gravity. The scale tweens from 2.5x to 1.5x of
        // scale over 0.25 s, and the object despawns 0.2 s after the tween ends.
        if(type == AttackType.Critical|| 
            type == AttackType.Skill||
            type == AttackType.CriDamage||
            type == AttackType.Damage || type == AttackType.Condition)
        { 
            // Zeroing z keeps the depth at -0.2. The jitter, at most 0.1 in x and y, keeps
            // repeated hits at one spot from stacking exactly.
            Vector3 wave = Random.insideUnitSphere * 0.1f;
            wave.z = 0;

            GetComponent<Rigidbody2D>().gravityScale = 0;
            transform.position = new Vector3(pos.x,pos.y + (type != AttackType.Condition ? 0.3f:0) ,-0.2f);
            if (type != AttackType.Condition)
            {
                // Integer Random.Range excludes its maximum, so the tilt is -30 to -11 degrees.
                transform.rotation = Quaternion.Euler(0,0, Random.Range(-30, -10));
                transform.position = new Vector3(pos.x,pos.y + 0.3f ,-0.2f);
            }
            else
            { 
                // Condition text tilts -15 to 14 degrees and sits only 0.1 above pos.
                transform.rotation = Quaternion.Euler(0, 0, Random.Range(-15, 15));
                transform.position = new Vector3(pos.x,pos.y + 0.1f ,-0.2f);
            }
            transform.position += wave;
            DOTween.To(() => Vector3.one * 2.5f*scale, value => transform.localScale = value, Vector3.one*1.5f*scale, 0.25f).SetEase(Ease.OutQuad).OnComplete(() => PathologicalGames.PoolManager.Pools["Effect"].Despawn(transform, 0.2f)).Play();
        }
        else
        { 
            transform.position = new Vector3(pos.x,pos.y + 0.3f ,-0.2f);
            // rNum runs from -8 to 8 and sets both the sideways push and the tilt range. For
            // example, rNum = -3 pushes with force (-3, 20) and tilts between -5 and 14 degrees.
            // rNum = 0 pushes straight up with no tilt.
            int rNum = Random.Range(-8, 9);
            if (rNum < 0)
            {
                transform.rotation = Quaternion.Euler(0, 0, Random.Range(-5, 15));
            }
            else if (rNum > 0)
            {
                transform.rotation = Quaternion.Euler(0, 0, Random.Range(-15, 5));
            }
            else
            {
                transform.rotation = Quaternion.Euler(Vector3.zero);
            }
            // Weak gravity slowly bends the upward push, and the fixed 0.7 s despawn ends the
            // label regardless of where it is.
            GetComponent<Rigidbody2D>().gravityScale = 0.1f;
            GetComponent<Rigidbody2D>().AddForce(new Vector2(rNum, 20));
            transform.localScale = Vector3.one * scale;
            PathologicalGames.PoolManager.Pools["Effect"].Despawn(transform, 0.7f);
        }

        // Normal and Block share white. A type with no branch keeps whatever colour the label
        // already had.
        if (type == AttackType.Normal)
        {
            GetComponent<UILabel>().color = Color.white;
        }
        else if (type == AttackType.Critical)
        {
            GetComponent<UILabel>().color = Color.yellow;
        }
        else if (type == AttackType.Damage)
        {
            GetComponent<UILabel>().color = Color.red;
        }
        else if (type == AttackType.CriDamage)
        {
            GetComponent<UILabel>().color = new Color(220/255f,0,255/255f);
        }
        else if (type == AttackType.Block)
        {
            GetComponent<UILabel>().color = Color.white;
        }
        else if (type == AttackType.Dodged)
        {
            GetComponent<UILabel>().color = new Color(24 / 255f, 200 / 255f, 255 / 255f);
        }
        else if (type == AttackType.Heal)
        {
            GetComponent<UILabel>().color = Color.green;
        }
        else if (type == AttackType.Skill)
        {
            GetComponent<UILabel>().color = Color.cyan;
        }
        else if (type == AttackType.Condition)
        {
            GetComponent<UILabel>().color = new Color(0.6f, 0.6f, 0.6f) ;
        }

        // Damage values from -6 to 0 are codes for localized status words. Any other value,
        // including anything below -6, is printed as a number.
        if (damage == -6)
        {
            // Only the combo-finish text is nudged 0.07 up and to the left.
            transform.Translate(-0.07f,0.07f,0);
            GetComponent<UILabel>().text = Localization.Get("COMBO FINISH");
        }
        else if (damage == -5)
        {
            GetComponent<UILabel>().text = Localization.Get("SLOW");
        }
        else if (damage == -4)
        {
            GetComponent<UILabel>().text = Localization.Get("SILENCE");
        }
        else if (damage == -3)
        {
            GetComponent<UILabel>().text = Localization.Get("BRAKE");
        }
        else if (damage == -2)
        {
            GetComponent<UILabel>().text = Localization.Get("WARP");
        }
        else if (damage == -1)
        {
            GetComponent<UILabel>().text = Localization.Get("DODGE");
        }
        else if (damage == 0)
        {
            GetComponent<UILabel>().text = Localization.Get("BLOCK");
        }
        else
        {
            GetComponent<UILabel>().text = "" + damage;
        }
    }

}
