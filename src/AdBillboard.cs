using UnityEngine;

/// <summary>
/// Punches a hole into the ad once: the first time a "Player"-tagged collider enters while the main
/// camera is inside adSurface's bounds.
/// </summary>
public class AdBillboard : MonoBehaviour
{
    public Collider         adSurface;          //광고판 영역
    public Renderer         frontSide;          //앞면 렌더러
    public Renderer         backSide;           //뒷면 렌더러
    public Material         frontSideMat;       //앞면 머테리얼
    public Material         backSideMat;        //뒷면 머테리얼
    public Transform        holeObject;         //구멍 객체
    public Vector2          holeOffset;         //구멍 오프셋
    public float            holeRadius;         //구멍 반지름
    public AudioClipData    soundEffect;        //충돌로 구멍났을 때

    private bool            fired;              //구멍 났는지 여부

    // Use this for initialization
    void Start ()
    {
        holeObject.gameObject.SetActive(false);
        fired = false;
    }

    // Update is called once per frame
    void Update ()
    {

    }

    /// <summary>
    /// Does not check fired itself. Only OnTriggerEnter stops a repeat, so a direct call moves the
    /// hole again.
    /// </summary>
    public void CollisionOccured(Vector3 position)
    {
        fired = true;
        holeObject.gameObject.SetActive(true);

        //if the activator is not within the maxDistance to the ad surface
        //clamp the position to make the texture fit inside the ad surface
        position.x = Mathf.Clamp(position.x, adSurface.bounds.min.x + holeRadius, adSurface.bounds.max.x - holeRadius);
        // Keeps the hole holeRadius away from every edge. Only x and y are clamped; z stays where
        // the camera was.
        position.y = Mathf.Clamp(position.y, adSurface.bounds.min.y + holeRadius, adSurface.bounds.max.y - holeRadius);

        // The hole object takes the clamped world position before position is reused as a 0..1
        // value.
        holeObject.position = position;
        // Normalised against the bounds. For example, min.x 0, size.x 4 and x 3 give 0.75. Expects
        // nonzero width and height.
        position -= adSurface.bounds.min;
        position.x /= adSurface.bounds.size.x;
        position.y /= adSurface.bounds.size.y;

        //relative position is converted to texture coordinates of the shader 
        //texture coordinates are relative to the right top corner so it has to be inverted

        //x는 가로, y는 세로
        Vector2 texturePosition = new Vector2(1 - position.x + holeOffset.x, 1 - position.y + holeOffset.y);

        // Example: x 0.75 with holeOffset.x 0.1 gives front 1 - 0.75 + 0.1 = 0.35.
        frontSideMat.SetTextureOffset("_Hole", texturePosition);
        // Mirrors x for the back face: 1 - 0.35 + 0.2 = 0.85, which is the relative x plus
        // holeOffset.x. y is shared.
        backSideMat.SetTextureOffset("_Hole", new Vector2(1 - texturePosition.x + 2 * holeOffset.x, texturePosition.y));

        frontSide.material = frontSideMat;
        backSide.material = backSideMat;

        AudioSource audioSource = GetComponent<AudioSource>();

        if (audioSource != null && soundEffect != null)
            audioSource.PlayOneShot(soundEffect.audioClip, soundEffect.volume);
    }
    
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            if (fired == false)
            {
                // The camera position is tested and used, not the entering collider's position.
                if (adSurface.bounds.Contains(Camera.main.transform.position))
                {
                    //if the activator is within the maxDistance to the ad surface
                    CollisionOccured(Camera.main.transform.position);
                }
            }
        }
    }

}
