/*
 * Plays the attached particle system only while this object's world Y lies inside zoneY, with x as
 * the lower bound and y as the upper bound. Outside that band it stops the system and clears it,
 * and the check runs every frame.
 */
using UnityEngine;
namespace DORLAVIA
{
    public class ActiveVerticalZone : MonoBehaviour
    {
        ParticleSystem m_Particle;
        public Vector2 zoneY = new Vector2(-2.7f, 1.8f);
        private float y;
        // Start is called before the first frame update
        private void Start()
        {
            m_Particle = GetComponent<ParticleSystem>();

        }

        // Update is called once per frame
        private void Update()
        {
            y = transform.position.y;
            // Both bounds are inclusive. With the default (-2.7, 1.8), a Y of 1.8 keeps playing
            // and a Y of 1.81 stops.
            if (y < zoneY.x || y > zoneY.y)
            {
                if(m_Particle.IsAlive())
                {
                    m_Particle.Stop();
                    // Clear removes the live particles, so they vanish at once instead of dying
                    // out.
                    m_Particle.Clear();
                }
                
            }
            else
            {
                if(!m_Particle.IsAlive())
                {
                    m_Particle.Play();
                }
                

            }
        }
    }
}
