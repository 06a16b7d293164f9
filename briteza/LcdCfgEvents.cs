using System;

namespace briteza
{
  public delegate void LcdCfgChangedEventHandler(object sender, LcdCfgChangedEventArgs e);

  public class LcdCfgChangedEventArgs : EventArgs
  {
    public LcdCfgChangedEventArgs(LcdCfg lcdCfg)
    {
      m_lcdCfg = lcdCfg;
    }

    private LcdCfg m_lcdCfg;
    public LcdCfg LcdCfg
    {
      get { return m_lcdCfg; }
    }
  }
}
