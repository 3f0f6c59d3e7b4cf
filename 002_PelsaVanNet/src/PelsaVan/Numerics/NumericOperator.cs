using System;
using System.Linq;

namespace PelsaVan.Numerics {
  /// <summary>
  /// 簡単な演算操作を提供します。
  /// </summary>
  /// <typeparam name="T"></typeparam>
  [System.SerializableAttribute]
  public abstract class NumericOperator<T> : PelsaVan.ComponentModel.PelsaVanCore.ElementValue<T>, INumeric<T>, IComparable<T>, IEquatable<T>
    where T : NumericOperator<T> {
    /// <summary>
    /// 下位の定義を自身の型に変更する変数
    /// </summary>
    public abstract T Cast { get; }
    /// <summary>
    /// 加算します。
    /// </summary>
    /// <param name="value">加算する値</param>
    /// <returns>自分自身に加算された値自身を出力する。</returns>
    public abstract T Add(T value);
    /// <summary>
    /// 乗算します。
    /// </summary>
    /// <param name="value">乗算する値</param>
    /// <returns>自分自身に乗算された値自身を出力する。</returns>
    public abstract T Multiply(T value);
    /// <summary>
    /// 加算の逆元（-）を出力します。
    /// </summary>
    /// <returns>（-）された値を出力する。</returns>
    public abstract T ToMinus();
    /// <summary>
    /// 乗算の逆元（/）を出力します。
    /// </summary>
    /// <returns>（/）された値を出力する。</returns>
    public abstract T ToInverse();
    /// <summary>
    /// 値を比較します。
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public abstract int CompareTo(T other);
    /// <summary>
    /// ハッシュ値を取得します。
    /// </summary>
    /// <returns></returns>
    public abstract override int GetHashCode();
    /// <summary>
    /// 単項プラスを定義します。
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static T operator +(NumericOperator<T> value) { return value.Cast; }
    /// <summary>
    /// 符号反転を定義します。
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static T operator -(NumericOperator<T> value) { return value.ToMinus(); }
    /// <summary>
    /// 加算を定義します。
    /// </summary>
    /// <param name="left">左辺値。</param>
    /// <param name="right">右辺値。</param>
    /// <returns>加算結果</returns>
    public static T operator +(NumericOperator<T> left, NumericOperator<T> right) { return left.Add(right.Cast); }
    /// <summary>
    /// 減算を定義します。
    /// </summary>
    /// <param name="left">左辺値。</param>
    /// <param name="right">右辺値。</param>
    /// <returns>減算結果</returns>
    public static T operator -(NumericOperator<T> left, NumericOperator<T> right) { return left.Add(right.ToMinus()); }
    /// <summary>
    /// 乗算を定義します。
    /// </summary>
    /// <param name="left">左辺値。</param>
    /// <param name="right">右辺値。</param>
    /// <returns>乗算結果</returns>
    public static T operator *(NumericOperator<T> left, NumericOperator<T> right) { return left.Multiply(right.Cast); }
    /// <summary>
    /// 除算を定義します。
    /// </summary>
    /// <param name="left">左辺値。</param>
    /// <param name="right">右辺値。</param>
    /// <returns>除算結果</returns>
    public static T operator /(NumericOperator<T> left, NumericOperator<T> right) { return left.Multiply(right.Cast.ToInverse()); }
    /// <summary>
    /// 等価を定義します。
    /// </summary>
    /// <param name="left">左辺値。</param>
    /// <param name="right">右辺値。</param>
    /// <returns>等価判定結果</returns>
    public static bool operator ==(NumericOperator<T> left, int right) {
      // Comparison against an int is delegated to OperationInfo<T>. With no registered info the
      // result is false, so != then reports true.
      var info = OperationInfo<T>.Info;
      return null != info ? info.IsSameValue(left.Cast, right) : false;
    }
    /// <summary>
    /// 不等価を定義します。
    /// </summary>
    /// <param name="left">左辺値。</param>
    /// <param name="right">右辺値。</param>
    /// <returns>不等価判定結果</returns>
    public static bool operator !=(NumericOperator<T> left, int right) { return !(left == right); }
    /// <summary>
    /// 小なり等価を定義します。
    /// </summary>
    /// <param name="left">左辺値。</param>
    /// <param name="right">右辺値。</param>
    /// <returns>小なり等価判定結果</returns>
    public static bool operator <=(NumericOperator<T> left, NumericOperator<T> right) { return left.CompareTo(right.Cast) <= 0; }
    /// <summary>
    /// 小なりを定義します。
    /// </summary>
    /// <param name="left">左辺値。</param>
    /// <param name="right">右辺値。</param>
    /// <returns>小なり判定結果</returns>
    public static bool operator <(NumericOperator<T> left, NumericOperator<T> right) { return left.CompareTo(right.Cast) < 0; }
    /// <summary>
    /// 大なり等価を定義します。
    /// </summary>
    /// <param name="left">左辺値。</param>
    /// <param name="right">右辺値。</param>
    /// <returns>大なり等価判定結果</returns>
    public static bool operator >=(NumericOperator<T> left, NumericOperator<T> right) { return left.CompareTo(right.Cast) >= 0; }
    /// <summary>
    /// 大なりを定義します。
    /// </summary>
    /// <param name="left">左辺値。</param>
    /// <param name="right">右辺値。</param>
    /// <returns>大なり判定結果</returns>
    public static bool operator >(NumericOperator<T> left, NumericOperator<T> right) { return left.CompareTo(right.Cast) > 0; }
    /// <summary>
    /// 実数からの暗黙的代入を定義します。
    /// </summary>
    /// <param name="value">代入する実数</param>
    /// <returns>実装は OperationInfo&lt;T&gt; に準拠します。</returns>
    public static implicit operator NumericOperator<T>(double value) { return (NumericOperator<T>)OperationInfo<T>.Info.ConstReal(value); }
    /// <summary>
    /// 整数からの暗黙的代入を定義します。
    /// </summary>
    /// <param name="value">代入する整数</param>
    /// <returns>実装は OperationInfo&lt;T&gt; に準拠します。</returns>
    public static implicit operator NumericOperator<T>(int value) { return (NumericOperator<T>)OperationInfo<T>.Info.ConstInt(value); }
    /// <summary>
    /// 値を比較
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public override bool Equals(T other) { return 0 == this.CompareTo(other); }
  }
  /// <summary>
  /// 演算に使用するオブジェクトを定義するクラスです。
  /// </summary>
  /// <typeparam name="T"></typeparam>
  [System.SerializableAttribute]
  public abstract class FunctionalCalculableOperator<T> : NumericOperator<T>, IFunctionalCalculable<T>
    where T : FunctionalCalculableOperator<T> {
    /// <summary>
    /// 自然対数
    /// </summary>
    /// <returns></returns>
    public abstract T Ln();
    /// <summary>
    /// 自然対数の逆関数
    /// </summary>
    /// <returns></returns>
    public abstract T Exp();
    /// <summary>
    /// Sine関数
    /// </summary>
    /// <returns></returns>
    public abstract T Sin();
    /// <summary>
    /// Cosineの逆関数
    /// </summary>
    /// <returns></returns>
    public abstract T Acos();
    /// <summary>
    /// 累乗を定義します。
    /// </summary>
    /// <param name="left">左辺値。</param>
    /// <param name="right">右辺値。</param>
    /// <returns>累乗結果</returns>
    public static T operator ^(FunctionalCalculableOperator<T> left, FunctionalCalculableOperator<T> right) {
      // Exponentiation reuses the XOR operator and keeps its precedence, which is looser than +,
      // -, * and /, so a ^ b + c means a ^ (b + c).
      return left.Power(right.Cast);
    }
    /// <summary>
    /// 新しい基数で対数を求める
    /// </summary>
    /// <param name="newBase"></param>
    /// <returns></returns>
    public virtual T Log(T newBase) {
      // This is the change of base log_b(x) = ln x / ln b, so ln 8 / ln 2 = 3. A base of 1 makes
      // the divisor's Ln zero, which leaves the result to ToInverse of that zero.
      var result = this.Ln() / (NumericOperator<T>)newBase.Ln();
      return result;
    }
    /// <summary>
    /// 値を累乗する。
    /// </summary>
    /// <param name="power"></param>
    /// <returns></returns>
    public virtual T Power(T power) {
      // This computes x^p as exp(p·ln x), so 2^3 = exp(3·0.693) = 8. Non-positive bases go through
      // Ln, and their result is whatever the Ln implementation gives there.
      var result = this.Ln() * (NumericOperator<T>)power;
      return result.Exp();
    }
    /// <summary>
    /// 平方根
    /// </summary>
    /// <returns></returns>
    public virtual T Sqrt() {
      // Parsed as this ^ (1 / 2) because ^ binds looser than /. The left operand is
      // NumericOperator<T>, so 1 / 2 is T division giving one half, not int division giving 0.
      return this ^ (NumericOperator<T>)OperationInfo.ConstInt<T>(1) / 2;
    }
    /// <summary>
    /// Cos関数
    /// </summary>
    /// <returns></returns>
    public virtual T Cos() {
      // This uses cos x = sin(x + π/2), with π/2 formed in T from ConstPI.
      var result = (this + (NumericOperator<T>)OperationInfo.ConstPI<T>() / 2).Sin();
      return result;
    }
    /// <summary>
    /// Tan関数
    /// </summary>
    /// <returns></returns>
    public virtual T Tan() {
      // Where Cos is zero, such as x = π/2, the result depends on ToInverse of zero.
      var result = this.Sin() / this.Cos();
      return result;
    }
    /// <summary>
    /// Arc-Sine(Sinの逆関数)
    /// </summary>
    /// <returns></returns>
    public virtual T Asin() {
      // acos(√(1 − s²)) lies in [0, π/2], so the sign of the input is put back afterwards. For
      // example, s = −0.5 gives √0.75 ≈ 0.866 and acos = π/6, so the result is −π/6. If |s| > 1, 1
      // − s² is negative before Sqrt.
      var result = this >= 0 ? FunctionalCalculableOperator<T>.SinToCosPlus(this.Cast).Acos() : -FunctionalCalculableOperator<T>.SinToCosPlus(this.Cast).Acos();
      return result;
    }
    /// <summary>
    /// Arc-TanGent(Tanの逆関数)
    /// </summary>
    /// <returns></returns>
    public virtual T Atan() {
      // TanToCos returns a cosine with the tangent's sign, so the negative branch passes -this to
      // get a positive cosine and negates the angle afterwards. For example, t = 1 gives cos =
      // 1/√2 and acos = π/4.
      var result = this >= 0 ? FunctionalCalculableOperator<T>.TanToCos(this.Cast).Acos() : -FunctionalCalculableOperator<T>.TanToCos(-this).Acos();
      return result;
    }
    /// <summary>
    /// 双曲線関数
    /// </summary>
    /// <returns></returns>
    public virtual T Sinh() {
      // sinh x = (eˣ − e⁻ˣ)/2, which gives 0 at x = 0.
      var result = (this.Exp() - (-this).Exp()) / 2;
      return result;
    }
    /// <summary>
    /// 双曲線関数
    /// </summary>
    /// <returns></returns>
    public virtual T Cosh() {
      // cosh x = (eˣ + e⁻ˣ)/2, which gives 1 at x = 0.
      var result = (this.Exp() + (-this).Exp()) / 2;
      return result;
    }
    /// <summary>
    /// 双曲線関数
    /// </summary>
    /// <returns></returns>
    public virtual T Tanh() {
      var result = this.Sinh() / this.Cosh();
      return result;
    }
    /// <summary>
    /// sinの値から、正となるcosの値を求める。
    /// </summary>
    /// <param name="sin"></param>
    /// <returns></returns>
    private static T SinToCosPlus(T sin) {
      // Only the non-negative root is returned; the caller supplies the sign.
      var result = (1 - sin * sin).Sqrt();
      return result;
    }
    /// <summary>
    /// The cosine is ±1/√(1 + t²) and carries the sign of t, so t = −1 gives −0.707.
    /// </summary>
    private static T TanToCos(T tan) { var cosP = (1 / (tan * tan + 1)).Sqrt(); return tan >= 0 ? cosP : -cosP; }
  }
}
