/*
 * Holds inspector-set references and layout values for the gold bucket, claim menu and island map
 * GUI, and applies a few of them when SetUp is called. SetUp hides the claim bar counters
 * background, stretches the gold bucket coin flow particles' lifetime by the camera's aspect ratio
 * delta, and gives the scrollable island item prefab and its scale to two island maps: this
 * manager's own and the one inside the next-island map popup prefab. Init does nothing, so none of
 * this happens until SetUp runs.
 */
using Assets.Scripts.Web_Service;
using UnityEngine;


public class CompletedIslandGUIManager : JellySingleton<CompletedIslandGUIManager, CompletedIslandGUIManager>
{       
    // Bucket Parts
    [SerializeField] private Transform _goldBucket;
    [SerializeField] private ClaimMenu _claimMenu;
    [SerializeField] private Transform _claimMenuGoldRate;
    [SerializeField] private Transform _claimMenuGoldCapacity;
    [SerializeField] private Transform _addPirateBar;
    [SerializeField] private Transform _pirateShopBar;
    [SerializeField] private Transform _claimProgressBar;
    [SerializeField] private DynamicButton _claimButton;
    [SerializeField] private Transform _cashRateText;
    [SerializeField] private ParticleSystem _goldBucketCoinFlowParticleSystem;

    [SerializeField] private IslandMapScrollableItem _islandMapScrollableItemPrefab;
    [SerializeField] private IslandMap _islandMap;
    
    [SerializeField] private PirateAvatar _pirateAvatar;

    // Bucket GUI coordinates
    [SerializeField] private Vector3 _goldBucketPositionOffset = new Vector3(0, -77, 0);
    [SerializeField] private Vector3 _claimMenuGoldRateOffset = new Vector3(0, 112, 0);
    [SerializeField] private Vector3 _claimMenuGoldCapacityOffset = new Vector3(0, 112, 0);
    [SerializeField] private Vector3 _addPirateBarPositionOffset = new Vector3(0, 3, 0);
    [SerializeField] private Vector3 _pirateShopPositionOffset = new Vector3(0, 20, 0);
    [SerializeField] private Vector3 _cashRateTextPositionOffset = new Vector3(0, 20, 0);
    [SerializeField] private float _claimMenuVisiblePositionY = 37.7f;

    //claimBarCounters
    [SerializeField] private GameObject _claimBarCountersBg;
    
    // Bucket GUI appearance    
    [SerializeField] private float _islandScale = 1.3f;
    [SerializeField] private float _pirateShopBarScale = 1.13f;
    [SerializeField] private float _addPirateBarScale = 1.3f;
    [SerializeField] private float _claimProgressBarYScale = 195;
    [SerializeField] private float _claimButtonYSize = 0.73f;
    [SerializeField] private Vector3 _goldBucketCoinFlowEuler = new Vector3(288, 224.5f, 110);
    [SerializeField] private float _goldBucketCoinFlowWebLifetime = 2.0f;

    [SerializeField] private float _islandMapScrollableItemScale = 1.3f;

    // Edges for the pirate avatar in the bucket menu (Old GUI frame has different size than the current)
    [SerializeField] private float _pirateAvatarLeftEdge = 500;
    [SerializeField] private float _pirateAvatarRightEdge = 800;

    [SerializeField] private Vector3 _bucketLockLocalPosition = new Vector3(0, 0.5f, -1.89f);
    [SerializeField] private float _bucketLockScaleRatio = 1.3f;

    public override void Init()
    {
    }

    /// <summary>
    /// Runs the three setup steps in turn; the lifetime scaling in SetUpGoldBucket is not
    /// idempotent, so each extra SetUp call scales it again.
    /// </summary>
    public void SetUp()
    {
        _claimBarCountersBg.SetActive(false);
        SetUpGoldBucket();
        SetUpIslandMap();
    }

    /// <summary>
    /// The island tile goes to the map and to the next-island trip's map.
    /// </summary>
    private void SetUpIslandMap()
    {
        // Both maps get the same prefab and scale; GUIManager.Instance and its
        // NextIslandMapPopupPrefab must already exist, or this loop throws.
        foreach (IslandMap map in new[] { _islandMap, GUIManager.Instance.NextIslandMapPopupPrefab.NextIslandMap })
        {
            map.IslandItemPrefab = _islandMapScrollableItemPrefab;
            map.IslandItemScale = _islandMapScrollableItemScale;
        }
    }

    private void SetUpGoldBucket()
    {            
        ParticleSystem flow = _goldBucketCoinFlowParticleSystem;        
        // Multiplies rather than assigns: with a lifetime of 2 and a delta of 1.2 the result is
        // 2.4, and a second call would give 2.88.
        flow.startLifetime *= CameraResolutionManager.Instance.CurrentAspectRatioDelta;     
    }
    
}
