/*
 * Lets each of the two players fire emotes during play through an EmotionsWrapper attached to that
 * player. The wrapper reads the player's controller and plays either a dab with shake, angry face
 * and particles, or a dab with scale pop, spin, happy face and particles. The outer component
 * links each wrapper to its player and to the other one. It forwards Update only when the game is
 * not paused and no dialogue is playing, and forwards LateUpdate every frame.
 */
using UnityEngine;

public class COOP_Emotions : MonoBehaviour
{
    [System.Serializable]
    public class EmotionsWrapper
    {
        public Transform wrapper;
        public ParticleSystem particles_emotion1;
        public ParticleSystem particles_emotion2;
        public ParticleSystem particles_arrow;
        public Transform transform_arrow;

        /// <summary>
        /// Set by SetTarget, which has to run before Update or LateUpdate because both use these.
        /// </summary>
        Piku target;
        Piku opposite;
        /// <summary>
        /// Time.time before which input is ignored; each emote moves it 0.3 seconds ahead.
        /// </summary>
        float cooldown;

        public SFX_Object SFX_Happy;
        public SFX_Object SFX_Sad;

        public void SetTarget(Piku target, Piku opposite)
        {
            this.target = target;
            this.opposite = opposite;
            SetupWrapper();
        }
        void SetupWrapper()
        {
            // Parents the effects to the player, 7 units along negative z, with scale and rotation
            // reset so they follow the player.
            wrapper.parent = target.transform;
            wrapper.localPosition = Vector3.forward * -7.0f;
            wrapper.localScale = Vector3.one;
            wrapper.localRotation = Quaternion.identity;
        }

        public void Update()
        {
            if (target.behaviourState != NPC.behaviourEnum.PlayerInput)
                return;

            if (Time.time < cooldown)
                return;

            // Buttons are checked in order, so at most one action fires per frame, and button 27
            // wins over 26.
            if(PlayerManager.S.GetPlayer(target.PlayerID).GetRewiredPlayer().GetButtonDown(27))
            {
                Act_Emotion1();
                cooldown = Time.time + 0.3f;
            }
            else if( PlayerManager.S.GetPlayer(target.PlayerID).GetRewiredPlayer().GetButtonDown(26))
            {
                Act_Emotion2();
                cooldown = Time.time + 0.3f;
            }
            else if( PlayerManager.S.GetPlayer(target.PlayerID).GetRewiredPlayer().GetButtonDown(5) && Vector2.Distance(target.bodyRb.position, opposite.bodyRb.position) > 10.0f)
            {
                Launch_Arrow();
                cooldown = Time.time + 0.3f;
            }
        }
        public void LateUpdate()
        {
            // The wrapper inherits the player's rotation, including the spin from Act_Emotion2.
            // Resetting its world rotation here keeps the emotion particles upright while they
            // play.
            if(particles_emotion1.isPlaying || particles_emotion2.isPlaying)
            {
                wrapper.rotation = Quaternion.identity;
            }
            if(particles_arrow.isPlaying)
            {
                // Turns the arrow so its up axis points from this player toward the other one.
                transform_arrow.rotation = Quaternion.LookRotation(Vector3.forward, (Vector3)(opposite.bodyRb.position - target.bodyRb.position));
            }
        }

        void Act_Emotion1()
        {
            target.Dab();
            target.autoJuicer.Launch_Shake(0.2f, 0.2f, 0.5f, AutoJuicer.EasingTypes.CUBIC_OUT);
            target.Act(expressionEnum.angry, 0.5f, false);
            particles_emotion1.Play();

            GameManager.SoundSystem.PlayW_SFX(SFX_Sad, target.bodyTransform.position);
        }
        void Act_Emotion2()
        {
            target.Dab();
            target.autoJuicer.Launch_Scale(Vector3.one * 0.2f, 0.5f, AutoJuicer.EasingTypes.QUAD_OUT);
            // Spins one full turn, with the sign taken from the numeric value of
            // velocityDirection.
            target.autoJuicer.Launch_Rotation(Vector3.forward * 360.0f * (float)target.velocityDirection, 0.5f, AutoJuicer.EasingTypes.QUAD_OUT);
            target.Act(expressionEnum.happy, 0.5f, false);

            GameManager.SoundSystem.PlayW_SFX(SFX_Happy, target.bodyTransform.position);

            particles_emotion2.Play();
        }
        void Launch_Arrow()
        {

        }
    }
    public EmotionsWrapper emotions_Piku;
    public EmotionsWrapper emotions_Niku;

    Piku piku;
    Piku niku;
    float piku_cooldown;
    float niku_cooldown;

    private void Start()
    {
        emotions_Piku.SetTarget(LevelSpecific.S.Piku, LevelSpecific.S.Niku);
        emotions_Niku.SetTarget(LevelSpecific.S.Niku, LevelSpecific.S.Piku);

        piku = LevelSpecific.S.Piku;
        niku = LevelSpecific.S.Niku;
    }
    /// <summary>
    /// Emote input is skipped while paused or during dialogue, but LateUpdate keeps running so
    /// rotations stay corrected.
    /// </summary>
    private void Update()
    {
        if (GameManager.isPausing)
            return;
        if (GameManager.dialogueIsPlaying)
            return;

        emotions_Piku.Update();
        emotions_Niku.Update();
    }
    private void LateUpdate()
    {
        emotions_Piku.LateUpdate();
        emotions_Niku.LateUpdate();
    }
}
