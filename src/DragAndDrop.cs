/*
 * Drags this object and chooses a row from pointer height, sharing state through the Global
 * singleton. Press stores camera distance and starting ActiveRow and tints blue; while dragging,
 * each frame feeds the pointer's height to CalcRow; release restores the color and may set
 * isMakeMove, during which trigger hits are counted.
 */
using UnityEngine;


public class DragAndDrop : MonoBehaviour
{

    //色
    private Color mouseOverColor = Color.blue;
    private Color originalColor;

    //ドラッグ関係
    private float distance;        //カメラと原点との距離(画面における奥行の距離)
    private bool dragging = false; //ドラッグ中かどうか

    private void OnMouseEnter()
    { 
    }

    private void OnMouseExit()
    {
    }
    
    /// <summary>
    /// ドラッグ処理
    /// </summary>
    private void OnMouseDown()
    {
        //半径獲得
        distance = Vector3.Distance(transform.position, Camera.main.transform.position);

        //ドラッグ中にする
        dragging = true;


        //開始時の行数を保存しておく。
        prevRow = Global.getInstace.ActiveRow;

        originalColor = renderer.material.color;		//Colorを得る
        renderer.material.color = mouseOverColor;		//Colorにフラッシュ
    }

    /// <summary>
    /// ActiveRow at press, compared with the row during the drag and after release.
    /// </summary>
    int prevRow;
    /// <summary>
    /// Latches true once any drag frame leaves the starting row; cleared after release.
    /// </summary>
    private bool isRowChanged;

    /// <summary>
    /// ドラッグを離す処理
    /// </summary>
    private void OnMouseUp()
    {
        //ドラッグ中フラグを戻す
        renderer.material.color = originalColor;		//Colorにフラッシュ
        dragging = false;

        float distance = Vector3.Distance(transform.position, Camera.main.transform.position);

        // z座標はカメラの位置や置いてあるオブジェクトの位置に応じて調節する
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -1));
        Vector3 target = ray.GetPoint(distance);
        target.z = -1;

        // Casting truncates y toward zero, so 2.7 gives row input 2 and -0.5 gives 0.
        Global.getInstace.CalcRow((int)target.y);

        // Only a release in the starting row, with no row change during the drag, starts a move.
        if (prevRow == Global.getInstace.ActiveRow && !isRowChanged)
        {
            Global.getInstace.isMakeMove = true;
        }

        renderer.material.color = originalColor;
        isRowChanged = false;
    }

    /// <summary>
    /// ドラッグ処理
    /// </summary>
    private void Update()
    {
        if (dragging)
        {

            // z座標はカメラの位置や置いてあるオブジェクトの位置に応じて調節する
            Ray ray = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -1));
            Vector3 target = ray.GetPoint(distance);
            target.z = -1;

            Global.getInstace.CalcRow((int)target.y);

            if (prevRow != Global.getInstace.ActiveRow)
            {
                isRowChanged = true;
            }

            Global.getInstace.isUpdate = true;
            
        }
    }

    private void OnTriggerEnter(Collider other)
    {

        if (Global.getInstace.isMakeMove)
        {
            Global.getInstace.CollideCnt++;


            // The second hit during a move ends it, flags a pumpkin collision and resets the
            // count.
            if (Global.getInstace.CollideCnt >= 2)
            {
                Global.getInstace.isMakeMove = false;
                Global.getInstace.isPumpkinCollide = true;
                Global.getInstace.CollideCnt = 0;
            }
        }
    }
}
