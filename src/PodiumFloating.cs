/*
 * Bobs an object up and down around a base height on a sine wave. Podium calls Initialize with the
 * height and a starting phase.
 */
using UnityEngine;

public class PodiumFloating : MonoBehaviour
{
    private const float K_FLOATING_AMPLITUDE = 3F;
    private const float K_OSCILLATION_SPEED = 200F;
    
    private float _oscillationAngle;
    private float _baseHeight;
    
    void Update()
    {
        // At 200 degrees per second, one bob takes about 1.8 s; its amplitude is ±3 units.
        _oscillationAngle += K_OSCILLATION_SPEED * Time.deltaTime;
        if (_oscillationAngle > 360F)
        {
            _oscillationAngle  -= 360F;
        }
        transform.localPosition = new Vector2(transform.localPosition.x, _baseHeight + K_FLOATING_AMPLITUDE * Mathf.Sin(_oscillationAngle * Mathf.PI / 180F));
    }

    public void Initialize(float aBaseHeight, float aStartingOscillationAngle)
    {
        _baseHeight = aBaseHeight;
        _oscillationAngle = aStartingOscillationAngle;
    }
}
