/*
 * A Unity component that shows one order in a row of UI, keeps the order's raw values in public
 * fields, and can later change its status or blank the row. GetUIControls looks up the child Text
 * and Image controls by path, and SetOrderInformation and Clear call it before touching them.
 * SetState does not call it, so it needs one of those two to have run first. Status codes "0" to
 * "8" are turned into labels by ConversionState, and the delete button shows only for codes "0",
 * "1" and "7".
 */
using UnityEngine;
using UnityEngine.UI;
using Mono.Data.Sqlite;

public class ManageOrderBase:MonoBehaviour
{
    private Text OrderNumberText; //订单编号
    private Text OrderTimeText;  //下单时间
    private Text OrderWayText;   //取货方式
    private Text OrderTotalText;  //订单金额
    private Text OrderPayText;   //支付金额
    private Text CustomerNameText; //收货姓名
    private Text CustomerPhoneText; //收货电话
    private Text CustomerAddressText; //收货地址
    private Text OrderStateText; //订单状态
    private Image OrderImage; //订单主图
    private GameObject DeleteBtn; //删除按钮

    public string OrderNumber; //订单编号
    public string OrderTime;  //下单时间
    public string OrderWay;   //取货方式
    public string OrderTotal;  //订单金额
    public string OrderPay;   //支付金额
    public string OrderState; //订单状态
    public string CustomerName; //收货姓名
    public string CustomerPhone; //收货电话
    public string CustomerAddress; //收货地址
    public Sprite MinImage; //订单主图
    public string BigImage; //大图片

    //界面控件赋值给变量
    public void GetUIControls()
    {
        // OrderImage acts as the "already looked up" marker, so later calls skip every Find.
        // Transform.Find returns null for a path that is not there, so a renamed child makes
        // GetComponent throw here.
        if(OrderImage==null)
        {
            OrderNumberText=transform.Find("OrderNumber").GetComponent<Text>();
            OrderTimeText=transform.Find("Information/TimeText").GetComponent<Text>();
            OrderWayText=transform.Find("Information/WayText").GetComponent<Text>();
            OrderTotalText=transform.Find("Information/TotalText").GetComponent<Text>();
            OrderPayText=transform.Find("Information/PayText").GetComponent<Text>();
            OrderStateText=transform.Find("Information/StateText").GetComponent<Text>();
            CustomerNameText=transform.Find("Information/CustomerNameText").GetComponent<Text>();
            CustomerPhoneText=transform.Find("Information/CustomerPhoneText").GetComponent<Text>();
            CustomerAddressText=transform.Find("Information/CustomerAddressText").GetComponent<Text>();
            OrderImage=transform.Find("OrderImage").GetComponent<Image>();
            DeleteBtn=transform.Find("Edit/DeleteBtn").gameObject;
        }
    }
    
    //设置ui
    public void SetOrderInformation(string _orderNumber,string _orderTime,string _orderWay,string _orderTotal,string _orderPay,
        string _orderState,string _customerName,string _customerPhone,string _customerAddress,Sprite _image,string _bigImage)
    {
        GetUIControls();

        OrderNumber=_orderNumber;
        OrderTime=_orderTime;
        // Only "0" gives the logistics label; any other value, even null or empty, gives
        // self-pickup. OrderWay keeps the label, not the code.
        OrderWay=_orderWay == "0" ? "物流" : "自提";
        OrderTotal=_orderTotal;
        OrderPay=_orderPay;
        OrderState=_orderState;
        CustomerName=_customerName;
        CustomerPhone=_customerPhone;
        CustomerAddress=_customerAddress;
        MinImage=_image;
        BigImage=_bigImage;

        OrderImage.sprite=_image;

        OrderNumberText.text=OrderNumber;
        OrderTimeText.text="下单时间："+OrderTime;
        OrderWayText.text="提货方式："+OrderWay;
        // float.Parse throws on empty or non-numeric text and follows the current culture; "0.00"
        // keeps two decimals, so "12.5" shows as "12.50".
        OrderTotalText.text="合计(元)："+float.Parse(OrderTotal).ToString("0.00");

        //0:订单确认中 1:未付款  2:已付款 3:处理中 4:已发货 5:已收货 6:退货 7:已完成 8:异常订单
        if (OrderState=="0"||OrderState=="1")
        {
            // States "0" and "1" show the pay amount as still due; every other state shows it as
            // actually paid.
            OrderPayText.text="需要付款(元)："+float.Parse(OrderPay).ToString("0.00");
        }
        else
        {
             OrderPayText.text="实际付款(元)："+float.Parse(OrderPay).ToString("0.00");
        }
       
        OrderStateText.text="订单状态："+ConversionState(_orderState);
        CustomerNameText.text="姓名："+CustomerName;
        CustomerPhoneText.text="电话："+CustomerPhone;
        CustomerAddressText.text="地址："+CustomerAddress;

        if (_orderState == "0"||_orderState == "1" || _orderState == "7")
        {
            // Same rule as in SetState, so change both together. This looks the button up again by
            // path instead of using the DeleteBtn field.
            transform.Find("Edit/DeleteBtn").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("Edit/DeleteBtn").gameObject.SetActive(false);
        }
    }

    //设置顾客订单状态
    public void SetState(string _state)
    {
        // OrderStateText and DeleteBtn are null until GetUIControls has run, so calling this on a
        // fresh row throws.
        OrderState=_state;
        OrderStateText.text="订单状态："+ConversionState(_state);
        if (OrderState != "0" && OrderState != "1" && OrderState != "7")
        {
            DeleteBtn.SetActive(false);
        }
        else
        {
            DeleteBtn.SetActive(true);
        }
    }
    

    //转换订单状态
    private string ConversionState(string _orderState)
    {
        // A code with no case, such as "9" or null, leaves this empty, and the status line then
        // shows only its prefix.
        string resultstr=string.Empty;
        switch (_orderState)
        {
            case "0":
                resultstr="订单确认中";
                break;

            case "1":
                resultstr="未付款";
                break;

            case "2":
                resultstr="已付款";
                break;

            case "3":
                resultstr="处理中";
                break;

            case "4":
                resultstr="已发货";
                break;

            case "5":
                resultstr="已收货";
                break;

            case "6":
                resultstr="退货";
                break;

            case "7":
                resultstr="已完成";
                break;

            case "8":
                resultstr="异常订单";
                break;
        }

        return resultstr;
    }

    //清理
    public void Clear()
    {
        // Looks the controls up first, so Clear also works on a row that was never filled. The
        // delete button's visibility is left as it was.
        GetUIControls();
        OrderImage.sprite=null;
        OrderNumberText.text=string.Empty;
        OrderTimeText.text=string.Empty;
        OrderWayText.text=string.Empty;
        OrderTotalText.text=string.Empty;
        OrderPayText.text=string.Empty;
        CustomerNameText.text=string.Empty;
        CustomerPhoneText.text=string.Empty;
        CustomerAddressText.text=string.Empty;
        OrderStateText.text=string.Empty;

        // Emptying the fields means a later SetOrderInformation sets every value again, with no
        // leftovers from the old order.
        OrderNumber=string.Empty;
        OrderTime=string.Empty;
        OrderWay=string.Empty;
        OrderTotal=string.Empty;
        OrderPay=string.Empty;
        OrderState=string.Empty;
        CustomerName=string.Empty;
        CustomerPhone=string.Empty;
        CustomerAddress=string.Empty;
        MinImage=null;
        BigImage=string.Empty;
    }
}
