/*
 * Contract for a communication channel: Init first, Close at the end, with Setting and
 * SendAndReadData called in between.
 */
namespace SyviTec.Communication
{
    public interface ICommunication
    {
        void Init();                       //通信初始化
        void Setting();                    //設定情報通信(設定情報更新に合わせて)
        void SendAndReadData();               //判断用LV / Service情報通信
        void Close();                      //通信終了(プログラム終了)
    }
}
