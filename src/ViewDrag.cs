/*
 * Moves the camera by dragging horizontally and runs area-effect placement. While WaiteFlag is set
 * or the tutorial is incomplete, a press and release above the buttons panel creates, drags and
 * drops an area selector. Its x position is passed to AreaEffectAction, and DestroyAreaSelector
 * clears the selection flags. While SelectArea is set, keeping the pointer near a screen edge
 * scrolls the camera, and normal dragging is skipped.
 */
using Assets.Scripts;
using Assets.Scripts.GameObjects;
using UnityEngine;
using System;

public class ViewDrag : MonoBehaviour
{

	public float XMin;
	public float XMax;

    [HideInInspector]
    public GameObject AreaSelector;

    [HideInInspector]
    public bool ISAreaSelectorActivated = false;

    [HideInInspector]
    public float FieldSize;

    public GameObject ButtonsPanel;
    private float _scrollDelta;

    private float y;
    [HideInInspector]
    public Action<float> AreaEffectAction;

    public GameObject Middel;
    private GameScope _gameScope;
    private float _xMinAreaEffectDrag;
    private float _xMaxAreaEffectDrag;

    private bool _dragging = false;
    private GameObject _areaSelectorInstance;
    private float _distance;
    private bool _isMouseDown = false;
    private Camera _cameraMain;
    private RectTransform _buttonsPanelRectTransform;

    public Action HideBlockAction;
    public Canvas Canvas;

    Vector3 hit_position = Vector3.zero;
    Vector3 current_position = Vector3.zero;
    Vector3 camera_position = Vector3.zero;
    private float _speed = 10.0f;

    void Start()
    {
        _cameraMain = Camera.main;
        _buttonsPanelRectTransform = ButtonsPanel.transform as RectTransform;
        // The edge-scroll margin is a tenth of the larger screen side, for example 192 px on a
        // 1920x1080 screen.
        _scrollDelta = Math.Max(Screen.width, Screen.height) / 10;
        _gameScope = GameScope.GetInstance();
        y = this.transform.position.y;

        // Edge scrolling is limited to the span between the player and enemy attack points.
        _xMinAreaEffectDrag = _gameScope.GetPlayerAttackPoint().x;
        _xMaxAreaEffectDrag = _gameScope.GetEnemyAttackPoint().x;
    }

    void Update()
    {
        var inputPosition = Input.mousePosition;
        if (_gameScope.WaiteFlag || !_gameScope.IsTutorialComplete)
        {
            var corners = new Vector3[4];

            _buttonsPanelRectTransform.GetWorldCorners(corners);

            // The pointer counts as over the buttons panel area when it is above the panel's
            // top-left corner (corners[1]).
            var isMouseOnButtonsPanel = corners[1].y < inputPosition.y;
            // Press and release are detected as edges with _isMouseDown, so OnMouseDown and
            // OnMouseUp run once per touch.
            if (Input.GetMouseButton(0) && !_isMouseDown && isMouseOnButtonsPanel)
            {
                _isMouseDown = true;
                OnMouseDown();
            }

            if (!Input.GetMouseButton(0) && _isMouseDown && isMouseOnButtonsPanel)
            {
                _isMouseDown = false;
                OnMouseUp();
            }


            if (_dragging)
            {
                var position = _areaSelectorInstance.transform.position;
                var ray = _cameraMain.ScreenPointToRay(inputPosition);
                // Calcuate *target* position
                var targetPosition = ray.GetPoint(_distance);
                // The selector moves only while the target x is strictly between the two attack
                // points; otherwise the rest of this frame's Update is skipped.
                if (!(_gameScope.GetPlayerAttackPoint().x < targetPosition.x &&
                    targetPosition.x < _gameScope.GetEnemyAttackPoint().x))
                {
                    return;
                }

                targetPosition.y = position.y;
                targetPosition.z = position.z;
                _areaSelectorInstance.transform.position = targetPosition;

            }

            // During area selection the camera moves only by edge scrolling, at _speed units per
            // second, and the return skips the normal drag.
            if (_gameScope.SelectArea)
            {
                if (inputPosition.x < _scrollDelta)
                {
                    if (transform.position.x > _xMinAreaEffectDrag)
                    {
                        transform.position -= new Vector3((_speed)*Time.deltaTime, 0, 0);
                    }
                }
                if (inputPosition.x > Screen.width - _scrollDelta)
                {
                    if (transform.position.x < _xMaxAreaEffectDrag)
                    {
                        transform.position += new Vector3((_speed)*Time.deltaTime, 0, 0);
                    }
                }

                return;
            }
        }

        // While the tutorial is incomplete, the anchor is reset every frame, so the drag delta is
        // zero and the camera is only kept within its clamp.
        if (Input.GetMouseButtonDown(0) || !_gameScope.IsTutorialComplete)
        {
            hit_position = inputPosition;
            camera_position = transform.position;
        }

        if (Input.GetMouseButton(0) || !_gameScope.IsTutorialComplete)
        {
            current_position = inputPosition;
            LeftMouseDrag();
        }
    }

    void LeftMouseDrag()
    {
        // Both points get the same y, so the drag has no vertical part.
        current_position.y = hit_position.y = camera_position.y;

        Vector3 direction =
            Camera.main.ScreenToWorldPoint(current_position) -
            Camera.main.ScreenToWorldPoint(hit_position);
        // Inverted so that the view follows the finger: dragging right moves the camera left.
        direction *= -1;

        Vector3 position = camera_position + direction;

        position.y = y;

        // Half the view width; with orthographicSize 5, aspect 16/9 and limits -20..20, camera x
        // is clamped to about -11.11..11.11.
        var cameraX = Camera.main.orthographicSize * Camera.main.aspect;

        position.x = Mathf.Clamp(position.x, XMin + cameraX, XMax - cameraX);
        // Middel follows at two thirds of the camera's x.
        Middel.transform.position = new Vector3(position.x / 1.5f, Middel.transform.position.y);

        transform.position = position;

    }

    /// <summary>
    /// Spawns the selector at the camera's x with the prefab's y and z and widens it by FieldSize.
    /// It records the distance to the camera, which Update uses to project the pointer.
    /// </summary>
    public void OnMouseDown()
    {
        if (_gameScope.WaiteFlag)
        {
            _dragging = true;
            var selectorPosition = new Vector3(transform.position.x, AreaSelector.transform.position.y, AreaSelector.transform.position.z);
            _areaSelectorInstance = Instantiate(AreaSelector, selectorPosition, new Quaternion());
            ISAreaSelectorActivated = true;
            _areaSelectorInstance.transform.localScale = new Vector3(FieldSize * _areaSelectorInstance.transform.localScale.x, _areaSelectorInstance.transform.localScale.y);
            _distance = Vector3.Distance(_areaSelectorInstance.transform.position, Camera.main.transform.position);
            _gameScope.SelectArea = true;
        }

    }

    public void OnMouseUp()
    {
        if (_gameScope.WaiteFlag)
        {
            // The callback receives the selector's final x before it is destroyed.
            AreaEffectAction(_areaSelectorInstance.transform.position.x);
            DestroyAreaSelector();
        }
    }

    public void DestroyAreaSelector()
    {
        Destroy(_areaSelectorInstance);
        ISAreaSelectorActivated = false;
        _dragging = false;
        // Clearing WaiteFlag and SelectArea ends selection mode, so Update goes back to normal
        // camera dragging.
        _gameScope.WaiteFlag = false;
        _gameScope.SelectArea = false;
        _isMouseDown = false;
    }

}
