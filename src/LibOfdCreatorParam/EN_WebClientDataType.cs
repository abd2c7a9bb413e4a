namespace LibOfdCreatorParam
{
  /// <summary>
  /// 数据类别
  /// </summary>
  public enum EN_WebClientDataType
  {
    /// <summary>
    /// Explicit values keep the numeric codes fixed if members are reordered.
    /// </summary>
    文本 = 0,
    图片 = 1
  }
}
